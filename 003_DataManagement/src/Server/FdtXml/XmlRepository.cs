namespace DataManagement.Server.FdtXml
{
    using DataManagement.CommandDescription;
    using System;
    using System.Linq;

    /// <summary>
    /// Implements the <see cref="IParentDataRepository{String}"/> which stores or retrieves Xml file data from database.
    /// </summary>
    internal class XmlRepository : IParentDataRepository<string>, IInitializableRepository, IDeleteDataRepository
    {
        #region Fields

        private readonly IParentDataCommands<XmlItem> commandsAdapter;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlRepository"/> class.
        /// </summary>
        /// <param name="context">Database context to be used when executing commands.</param>
        /// <exception cref="NullReferenceException">When parameter connection is null.</exception>
        internal XmlRepository(IDatabaseContext context)
        {
            // The repository always uses the PostgreSQL adapter, and all of its calls go through
            // it.
            this.commandsAdapter = new XmlPostgreAdapter(context);
        }

        #endregion

        #region Data Operations

        /// <inheritdoc cref="IParentDataRepository{String}.ExistsProject" />
        public bool ExistsProject(Guid projectId)
        {
            return this.commandsAdapter.ExecuteExistsProject(projectId);
        }

        /// <inheritdoc cref="IParentDataRepository{String}.Save" />
        public bool Save<T>(Guid parentId, string data)
        {
            // count rows exists on database for xml string (count by parentId)
            var items = this.commandsAdapter.ExecuteGetAll(parentId).ToList();

            // A null string removes every chunk of the parent instead of storing an empty value.
            if (data == null)
            {
                return this.commandsAdapter.ExecuteDeleteAll(parentId);
            }

            // for each row, update the "_data" columns with the chunk received
            var lastIndex = 0;
            int sourceIndex = 0;
            // Stored rows are reused in load order, keeping their Id and Index, and leftover rows
            // are deleted. An empty string deletes all rows, and Get returns null afterwards.
            foreach (var item in items)
            {
                if (data.Length - sourceIndex > 0)
                {
                    sourceIndex = XmlHelper.UpdateSegment(data, sourceIndex, out string newData);
                    item.Data = newData;
                    // New rows continue numbering after the Index of the last reused row.
                    lastIndex = item.Index + 1;
                    this.commandsAdapter.ExecuteSave<T>(parentId, item);
                }
                else
                {
                    this.commandsAdapter.ExecuteDelete(item.Id);
                }
            }

            // if chunk length is bigger than rows, create new rows
            while (data.Length - sourceIndex > 0)
            {
                // Example: 250,000,000 characters over two stored rows fills them with 100,000,000
                // each, and one new row takes the last 50,000,000.
                sourceIndex = XmlHelper.UpdateSegment(data, sourceIndex, out string newData);
                var newItem = new XmlItem(Guid.NewGuid(), lastIndex, newData);
                this.commandsAdapter.ExecuteSave<T>(parentId, newItem);
                lastIndex++;
            }

            // The results of the individual saves and deletes are not checked, so this is true
            // once every step has run.
            return true;
        }

        /// <inheritdoc cref="IParentDataRepository{String}.Get" />
        public string Get(Guid parentId)
        {
            var items = this.commandsAdapter.ExecuteGetAll(parentId);

            // Null only when there are no rows. Rows holding empty text still give an empty
            // string.
            if (!items.Any())
            {
                return null;
            }

            // Chunks are joined in load order with no separator: "ab" and "cd" give "abcd".
            return string.Join(string.Empty, items.Select(item => item.Data));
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
        private class XmlHelper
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
            internal static int UpdateSegment(string data, int sourceIndex, out string newData)
            {
                // Do not update _index, to keep the order of chunks

                // define length of segment
                int length = data.Length - sourceIndex;

                // if no more data create empty data string
                if (length <= 0)
                {
                    // Callers only call this while text remains, so this branch only leaves the
                    // index unchanged.
                    newData = null;
                    return sourceIndex;
                }

                // define Xml row length
                length = Math.Min(length, XmlPostgreAdapter.TextColumnMaxLength);

                // get segment from source
                newData = data.Substring(sourceIndex, length);

                // return source index incremented by Xml row length
                sourceIndex += length;
                // Example: for 250,000,000 characters with sourceIndex 200,000,000, Substring
                // takes 50,000,000 characters and the method returns 250,000,000.
                return sourceIndex;
            }
        }

        #endregion
    }
}
