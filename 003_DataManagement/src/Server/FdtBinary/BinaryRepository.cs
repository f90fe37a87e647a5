namespace DataManagement.Server.FdtBinary
{
    using DataManagement.CommandDescription;
    using System;
    using System.Linq;

    /// <summary>
    /// Implements the <see cref="IParentDataRepository{Byte[]}"/> which stores or retrieves binary programming file data from database.
    /// </summary>
    internal class BinaryRepository : IParentDataRepository<byte[]>, IInitializableRepository, IDeleteDataRepository
    {
        #region Fields

        private readonly IParentDataCommands<BinaryItem> commandsAdapter;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryRepository"/> class.
        /// </summary>
        /// <param name="context">Database context to be used when executing commands.</param>
        /// <exception cref="NullReferenceException">When parameter connection is null.</exception>
        internal BinaryRepository(IDatabaseContext context)
        {
            // The repository always uses the PostgreSQL adapter, and all of its calls go through
            // it.
            this.commandsAdapter = new BinaryPostgreAdapter(context);
        }
        #endregion

        #region Data Operations

        /// <inheritdoc cref="IParentDataRepository{Byte[]}.ExistsProject" />
        public bool ExistsProject(Guid projectId)
        {
            return this.commandsAdapter.ExecuteExistsProject(projectId);
        }

        /// <inheritdoc cref="IParentDataRepository{Byte[]}.Save" />
        public bool Save<T>(Guid parentId, byte[] data)
        {
            // count rows exists on database for xml string (count by parentId)
            var items = this.commandsAdapter.ExecuteGetAll(parentId).ToList();

            // A null payload removes every chunk of the parent instead of storing an empty value.
            if (data == null)
            {
                return this.commandsAdapter.ExecuteDeleteAll(parentId);
            }

            // for each row, update the "_data" columns with the chunk received
            var lastIndex = 0;
            int sourceIndex = 0;
            // Stored rows are reused in load order, keeping their Id and Index. Rows left over
            // once the data runs out are deleted. An empty array therefore deletes all rows, and
            // Get returns null afterwards.
            foreach (var item in items)
            {
                if (data.Length - sourceIndex > 0)
                {
                    sourceIndex = BinaryHelper.UpdateSegment(data, sourceIndex, out byte[] newData);
                    item.Data = newData;
                    // New rows continue numbering after the Index of the last reused row, not
                    // after the count of rows.
                    lastIndex = item.Index + 1;
                    this.commandsAdapter.ExecuteSave<T>(parentId, item);
                }
                else
                {
                    this.commandsAdapter.ExecuteDelete(item.Id);
                }
            }

            // if chunk length is bigger than rows, create new rows
            while ((data.Length - sourceIndex) > 0)
            {
                // Example: 250,000,000 bytes over two stored rows fills them with 100,000,000
                // bytes each. One new row then takes the last 50,000,000 bytes.
                sourceIndex = BinaryHelper.UpdateSegment(data, sourceIndex, out byte[] newData);
                var newItem = new BinaryItem(Guid.NewGuid(), lastIndex, newData);
                this.commandsAdapter.ExecuteSave<T>(parentId, newItem);
                lastIndex++;
            }

            // The results of the individual saves and deletes are not checked. Once every step has
            // run, the method returns true.
            return true;
        }

        /// <inheritdoc cref="IParentDataRepository{Byte[]}.Get" />
        public byte[] Get(Guid parentId)
        {
            var items = this.commandsAdapter.ExecuteGetAll(parentId);

            var length = 0;
            foreach (var item in items)
            {
                length += item.Data.Length;
            }

            // No rows, or only empty chunks, give null rather than an empty array.
            if (length == 0)
            {
                return null;
            }

            var data = new byte[length];
            var index = 0;
            foreach (var item in items)
            {
                // Chunks are copied in the order ExecuteGetAll returned them.
                item.Data.CopyTo(data, index);
                index += item.Data.Length;
            }

            return data;
        }

        /// <inheritdoc cref="IDeleteDataRepository.Remove" />
        public bool Remove(Guid itemId)
        {
            return this.commandsAdapter.ExecuteDelete(itemId);
        }

        /// <inheritdoc cref="IDeleteDataRepository.RemoveAll" />
        public bool RemoveAll(Guid parentId)
        {
            return this.commandsAdapter.ExecuteDeleteAll(parentId);
        }

        /// <inheritdoc cref="IInitializableRepository.InitializeDatabase" />
        public bool InitializeDatabase()
        {
            return this.commandsAdapter.Initialize();
        }

        #endregion

        #region Nested types

        /// <summary>
        /// Helper class to reduce methods bodies.
        /// </summary>
        private class BinaryHelper
        {
            /// <summary>
            /// When new data is bigger than database stored data
            /// we need to create new files to hold data information.
            /// Data is saved using max text capacity of data column.
            /// </summary>
            /// <param name="data">new data being saved.</param>
            /// <param name="sourceIndex">starting index of order in Xml data to be stored</param>
            /// <param name="newData">new data segment to be stored on database</param>
            /// <returns>Updated sourceIndex value</returns>
            internal static int UpdateSegment(byte[] data, int sourceIndex, out byte[] newData)
            {
                // Do not update _index, to keep the order of chunks

                // define length of segment
                int length = data.Length - sourceIndex;

                // if no more data create empty data string
                if (length <= 0)
                {
                    // Callers only call this while data remains, so this branch only leaves the
                    // index unchanged.
                    newData = null;
                    return sourceIndex;
                }

                // define Xml row length
                length = Math.Min(length, BinaryPostgreAdapter.ByteArrayColumnMaxLength);

                // get segment from source
                newData = new byte[length];
                // Example: for 250,000,000 bytes with sourceIndex 200,000,000, the chunk is
                // 50,000,000 bytes and the method returns 250,000,000.
                Array.Copy(data, sourceIndex, newData, 0, length);

                // return source index incremented by Xml row length
                sourceIndex += length;
                return sourceIndex;
            }
        }

        #endregion
    }
}
