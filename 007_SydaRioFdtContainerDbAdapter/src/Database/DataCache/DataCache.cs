/*
 * Groups chunk rows from the BinaryData and XmlData tables by their Guid Id and joins each group
 * into one value the first time it is asked for. Each cache fills its dictionary once, in the
 * constructor, handing every row to the builder for that row's Id. The indexer then returns that
 * builder's Value, or null for an Id that had no rows. A builder keeps its chunks in a SortedList
 * keyed by Index, so they are joined in ascending Index order whatever order the rows arrived in.
 * After the first read it keeps the joined result and drops the chunk list.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SydaRio.FdtContainer.DbAdapter.Database.DataCache
{
    internal class BinaryDataCache
    {
        /// <summary>
        /// One builder per Id, filled only in the constructor; there is no way to add rows
        /// afterwards.
        /// </summary>
        readonly Dictionary<Guid, BinaryDataBuilder> _datas;

        public BinaryDataCache(IEnumerable<BinaryData> data)
        {
            _datas = new Dictionary<Guid, BinaryDataBuilder>();
            LoadDatas(data);
        }

        public byte[] this[Guid id]
        {
            get
            {
                BinaryDataBuilder result;
                if (_datas.TryGetValue(id, out result))
                {
                    // The first read for an Id does the join; later reads return the stored
                    // result.
                    return result.Value;
                }
                return null;
            }
        }

        void LoadDatas(IEnumerable<BinaryData> data)
        {
            foreach (BinaryData d in data)
            {
                Guid id = d.Id;
                BinaryDataBuilder builder;
                // Rows for one Id may arrive in any order and mixed with other Ids; the first row
                // seen for an Id creates its builder.
                if (!_datas.TryGetValue(id, out builder))
                {
                    builder = new BinaryDataBuilder();
                    _datas.Add(id, builder);
                }
                builder.Register(d);
            }
        }
    }

    internal class BinaryDataBuilder
    {
        /// <summary>
        /// Chunks ordered by Index; set to null once joined, so Register must not be called after
        /// the first read of Value.
        /// </summary>
        SortedList<int, byte[]> _clips;
        bool _updated;
        byte[] _value;

        public BinaryDataBuilder()
        {
            _clips = new SortedList<int, byte[]>();
            _updated = false;
        }

        public byte[] Value
        {
            get
            {
                // A flag guards the join rather than a null check, because the joined value itself
                // can be null.
                if (!_updated)
                {
                    UpdateValue();
                    _updated = true;
                }
                return _value;
            }
        }

        public void Register(BinaryData clip)
        {
            // A second chunk with the same Index makes SortedList.Add throw ArgumentException.
            _clips.Add(clip.Index, clip.Data.ToArray());
        }

        /// <summary>
        /// Example: clips {0: [1,2], 2: [3]} give totalLength 3 and the result [1,2,3]; gaps in the
        /// Index numbers are ignored. If there are no clips, or every clip is empty, the result is
        /// null, not an empty array.
        /// </summary>
        static byte[] Merge(IList<byte[]> clips)
        {
            int count = clips.Count;
            int totalLength = 0;
            for (int i = 0; i < count; i++)
            {
                byte[] clip =  clips[i];
                totalLength += clip.Length;
            }
            if (totalLength == 0)
            {
                return null;
            }
            byte[] value = new byte[totalLength];
            int j = 0;
            for (int i = 0; i < count; i++)
            {
                byte[] clip = clips[i];
                clip.CopyTo(value, j);
                j += clip.Length;
            }
            return value;
        }

        void UpdateValue()
        {
            // A single chunk is returned as is; two or more go through Merge, and zero chunks also
            // reach Merge and yield null.
            _value = _clips.Count == 1 ? _clips.Values[0] : Merge(_clips.Values);
            _clips = null;
        }
    }

    internal class XmlDataBuilder
    {
        SortedList<int, string> _clips;
        bool _updated;
        string _value;

        public XmlDataBuilder()
        {
            _clips = new SortedList<int, string>();
            _updated = false;
        }

        public string Value
        {
            get
            {
                if (!_updated)
                {
                    UpdateValue();
                    _updated = true;
                }
                return _value;
            }
        }

        public void Register(XmlData clip)
        {
            _clips.Add(clip.Index, clip.Data);
        }

        void UpdateValue()
        {
            // Unlike the binary builder, no chunks gives an empty string, not null.
            if (_clips.Count == 0)
            {
                _value = string.Empty;
                return;
            }
            if (_clips.Count == 1)
            {
                _value = _clips.Values[0];
            }
            else
            {
                StringBuilder builder = new StringBuilder();
                // SortedList.Values enumerates by key, so text is appended in ascending Index
                // order.
                foreach (string data in _clips.Values)
                {
                    builder.Append(data);
                }
                _value = builder.ToString();
            }
            _clips = null;
        }
    }

    internal class XmlDataCache
    {
        readonly Dictionary<Guid, XmlDataBuilder> _datas;

        public XmlDataCache(IEnumerable<XmlData> data)
        {
            _datas = new Dictionary<Guid, XmlDataBuilder>();
            LoadDatas(data);
        }

        public string this[Guid id]
        {
            get
            {
                XmlDataBuilder result;
                if (_datas.TryGetValue(id, out result))
                {
                    return result.Value;
                }
                return null;
            }
        }

        void LoadDatas(IEnumerable<XmlData> data)
        {
            foreach (XmlData d in data)
            {
                Guid id = d.Id;
                XmlDataBuilder builder;
                if (!_datas.TryGetValue(id, out builder))
                {
                    builder = new XmlDataBuilder();
                    _datas.Add(id, builder);
                }
                builder.Register(d);
            }
        }
    }
}
