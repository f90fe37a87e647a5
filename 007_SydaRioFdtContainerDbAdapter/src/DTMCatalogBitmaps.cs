/*
 * Stores DTM catalog bitmaps in a "Bitmaps" folder beside the catalog location. Each bitmap
 * becomes a .bmp file with a random GUID name. An index file, BitmapInfo.dat, holds a JSON list
 * that pairs each image id with its file name. Saving writes all the images first and the index
 * last. Loading reads the index into `_bitmaps`, and `LoadBitmap` finds an id there, loading the
 * index only if the list is empty. `ClearAllBitmaps` deletes the whole folder and ignores I/O and
 * access errors.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using OEMFDTContainer.Runtime.Callbacks;
using OEMFDTContainer.Runtime.Exceptions;

namespace SydaRio.FdtContainer.DbAdapter
{
    /// <summary>
    /// One entry of the JSON index, pairing an image id with the GUID file name that holds its
    /// pixels.
    /// </summary>
    [DataContract]
    public class DtmBitmapItem
    {
        private const string BitmapIdId = "a";
        private const string FileNameId = "b";

        [DataMember]
        public FdtImageId BitmapId { get; set; }

        [DataMember]
        public string FileName { get; set; }
    }

    internal class DTMCatalogBitmaps
    {
        private const string BitmapInfo = "BitmapInfo.dat";

        private readonly List<DtmBitmapItem> _bitmaps;
        private readonly string _bitmapFolder;

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the DTMCatalogBitmaps class.
        /// </summary>
        /// <param name="dtmCatalogueLocation">The location of the DTM catalogue.</param>
        public DTMCatalogBitmaps(string dtmCatalogueLocation)
        {
            _bitmapFolder = GetBitmapFolder(dtmCatalogueLocation);
            _bitmaps = new List<DtmBitmapItem>();
        }
        #endregion

        #region Methods for Writing/Saving Data
        public void SaveBitmaps(ReadOnlyCollection<DtmCatalogBitmap> bitmaps)
        {
            // This resets only the in-memory index; .bmp files from earlier saves stay in the
            // folder unless `ClearAllBitmaps` runs.
            _bitmaps.Clear();
            if (!Directory.Exists(_bitmapFolder))
            {
                Directory.CreateDirectory(_bitmapFolder);
            }

            foreach (DtmCatalogBitmap catalogBitmap in bitmaps)
            {
                // The "D" format gives 32 hex digits in hyphenated groups, so the file name never
                // depends on the image id's contents.
                var fileName = Guid.NewGuid().ToString("D");
                var dtmBitmapItem = new DtmBitmapItem { BitmapId = catalogBitmap.BitmapId, FileName = fileName };
                _bitmaps.Add(dtmBitmapItem);
                SaveBitmap(fileName, catalogBitmap.Bitmap);
            }

            // The index is written only after every bitmap is saved; if one save throws,
            // BitmapInfo.dat is not rewritten.
            SaveBitmapsInfo();
        }

        public void ClearAllBitmaps()
        {
            if (!Directory.Exists(_bitmapFolder))
            {
                return;
            }

            try
            {
                // Deletes recursively. I/O and access failures are swallowed, so the folder may
                // survive.
                Directory.Delete(_bitmapFolder, true);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
        #endregion

        #region Methods for Reading/Loading Data
        public ReadOnlyCollection<FdtImageId> LoadBitmapInfo()
        {
            // Always re-reads from disk, replacing whatever index was in memory.
            LoadBitmapsInfo();

            var bitmapIds = _bitmaps.Select(b => b.BitmapId).ToList();

            return bitmapIds.AsReadOnly();
        }

        public Bitmap LoadBitmap(FdtImageId bitmapId)
        {
            // The index loads lazily only when the list is empty, so an empty or missing index
            // file means a reload on every call.
            if (_bitmaps.Count == 0)
            {
                LoadBitmapsInfo();
            }

            // Takes the first entry whose id matches by `Equals`; an unknown id throws instead of
            // returning null.
            var dtmBitmapItems = _bitmaps.FirstOrDefault(b => b.BitmapId.Equals(bitmapId));
            if (dtmBitmapItems == null)
            {
                throw new InvalidOperationException("The specified bitmap ID does not exist.");
            }

            return LoadBitmap(dtmBitmapItems.FileName);
        }
        #endregion

        #region Private Helper Methods
        private static string GetBitmapFolder(string dtmCatalogueLocation)
        {
            // `GetDirectoryName` gives null for a root path or null input, which leaves
            // `_bitmapFolder` null; `Path.Combine` in `GetFilePath` then throws
            // `ArgumentNullException`.
            var bitmapFolder = Path.GetDirectoryName(dtmCatalogueLocation);
            if (bitmapFolder == null)
            {
                return null;
            }

            bitmapFolder = Path.Combine(bitmapFolder, "Bitmaps");
            return bitmapFolder;
        }

        private void SaveBitmapsInfo()
        {
            var path = GetFilePath(BitmapInfo);

            var jsonSerializer = new DataContractJsonSerializer(_bitmaps.GetType());
            // `FileMode.Create` truncates an existing index, so the file always holds exactly the
            // current list.
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                jsonSerializer.WriteObject(stream, _bitmaps);
            }
        }

        private void LoadBitmapsInfo()
        {
            _bitmaps.Clear();
            var path = GetFilePath(BitmapInfo);
            // A missing index is treated as an empty catalog, not as an error.
            if (!File.Exists(path))
            {
                return;
            }

            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                var jsonSerializer = new DataContractJsonSerializer(typeof(List<DtmBitmapItem>));
                try
                {
                    var bitmapIdInfoList = (List<DtmBitmapItem>)jsonSerializer.ReadObject(stream);
                    _bitmaps.AddRange(bitmapIdInfoList);
                }
                catch (Exception ex)
                {
                    // Any deserialization failure, including a wrong JSON shape, surfaces as
                    // `DBAdapterRecordReadException` with the original exception inside.
                    throw new DBAdapterRecordReadException("Invalid bitmap information file format.", ex);
                }
            }
        }

        private void SaveBitmap(string fileName, Bitmap bitmap)
        {
            var path = GetFilePath(fileName + ".bmp");
            bitmap.Save(path);
        }

        private Bitmap LoadBitmap(string fileName)
        {
            var path = GetFilePath(fileName + ".bmp");
            // `Image.FromFile` keeps the file locked until the returned bitmap is disposed, which
            // can make a later folder delete fail and be ignored.
            return (Bitmap)Image.FromFile(path);
        }

        private string GetFilePath(string fileName)
        {
            var path = Path.Combine(_bitmapFolder, fileName);
            return path;
        }
        #endregion
    }
}
