/*
 * Exposes one catalog file on disk as a lockable record. Reads return the file text, or an empty
 * string when the file is absent, or a shared read stream, or null when the file is absent. Writes
 * require the lock, clear a read-only flag on an existing file and then overwrite it. Only the
 * text Save raises the data-changed event.
 */
using System.Collections.ObjectModel;
using OEMFDTContainer.Runtime.Callbacks;
using System.IO;
using System;

namespace DataManagement.FdtData
{
    internal class DtmCatalogRecord : DataRecord, IDTMCatalogRecord2, IDtmCatalogRecordStream
    {
        private readonly string catalogPath;

        public DtmCatalogRecord(string catalogPath)
        {
            this.catalogPath = catalogPath;
            // Path.GetDirectoryName gives an empty string for a bare name such as "Catalog.xml",
            // so the directory is created only when the path has a folder part.
            string catalogDirectory = Path.GetDirectoryName(catalogPath);
            if (!string.IsNullOrEmpty(catalogDirectory) && !Directory.Exists(catalogDirectory))
            {
                Directory.CreateDirectory(catalogDirectory);
            }
        }

        public string Load()
        {
            return File.Exists(catalogPath) ?
                File.ReadAllText(catalogPath) :
                string.Empty;
        }

        public void Save(string content)
        {
            if (!IsLocked)
            {
                throw new InvalidLockStateException("The catalog item has not been locked before starting the operation");
            }

            ValidateFileNotReadOnly();

            File.WriteAllText(catalogPath, content);
            TriggerDataChangedEvent();
        }

        public ReadOnlyCollection<DTMCatalogIcon> LoadIcons()
        {
            var icons = Array.Empty<DTMCatalogIcon>();
            return new ReadOnlyCollection<DTMCatalogIcon>(icons);
        }

        public void SaveIcons(ReadOnlyCollection<DTMCatalogIcon> icons)
        {
        }

        public void ClearAllIcons()
        {
        }

        /// <summary>
        /// Open stream to read from the catalog file
        /// </summary>
        /// <returns>Readable stream</returns>
        public Stream OpenReadStream()
        {
            // FileShare.Read admits other readers but blocks writers while the stream is open. The
            // caller owns the stream and must dispose it.
            return File.Exists(catalogPath) ?
                new FileStream(catalogPath, FileMode.Open, FileAccess.Read, FileShare.Read) :
                null;
        }

        /// <summary>
        /// Open stream to write the catalog file
        /// </summary>
        /// <returns>Writable stream</returns>
        public Stream OpenWriteStream()
        {
            if (!IsLocked)
            {
                throw new InvalidLockStateException("The catalog item has not been locked before starting the operation");
            }

            ValidateFileNotReadOnly();

            // FileMode.Create truncates an existing file, and FileShare.None keeps other handles
            // out until the caller disposes the stream.
            return  new FileStream(catalogPath, FileMode.Create, FileAccess.Write, FileShare.None);
        }

        public void Dispose()
        {
            // It is the caller's duty to close the stream
        }

        /// <summary>
        /// Returns early when the file is missing or already writable. Otherwise it clears the
        /// read-only flag through FileInfo, and clears it again on the raw attributes if it still
        /// reads as set.
        /// </summary>
        private void ValidateFileNotReadOnly()
        {
            if (!File.Exists(catalogPath))
            {
                return;
            }

            var fileInfo = new FileInfo(catalogPath);

            if (!fileInfo.IsReadOnly)
            {
                return;
            }

            fileInfo.IsReadOnly = false;

            FileAttributes xAttributes = File.GetAttributes(catalogPath);
            if ((xAttributes & FileAttributes.ReadOnly) != FileAttributes.ReadOnly)
            {
                return;
            }

            File.SetAttributes(catalogPath, xAttributes & ~FileAttributes.ReadOnly);
        }
    }
}
