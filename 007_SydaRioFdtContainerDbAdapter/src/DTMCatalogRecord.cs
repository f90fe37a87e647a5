/*
 * Gives access to a catalogue stored as a single file at a fixed location, together with the icons
 * and bitmaps kept beside it. The content is read and written either as a whole string or through
 * file streams. Writes require the record to be locked (IsLocked) and otherwise throw
 * DataRecordNotLockedException. Icon calls build a new DTMCatalogIcons for the same location each
 * time, while bitmap calls go to the one DTMCatalogBitmaps created in the constructor. The
 * constructor creates the catalogue's folder so that later writes can create the file.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using OEMFDTContainer.Runtime.Callbacks;
using SydaRio.FdtContainer.DbAdapter.Exceptions;

namespace SydaRio.FdtContainer.DbAdapter
{
    internal class DTMCatalogRecord : DBRecord2, IDtmCatalogRecord3, IDtmCatalogRecordStream
    {
        /// <summary>
        /// Serializes the clear-read-only-then-open or -write steps between threads using this
        /// object; reads do not take it.
        /// </summary>
        private readonly object _dtmCatalogueContentLock;
        private readonly string _dtmCatalogueLocation;
        private readonly DTMCatalogBitmaps _bitmaps;

        public DTMCatalogRecord(string dtmCatalogueLocation)
        {
            _dtmCatalogueLocation = dtmCatalogueLocation;
            _bitmaps = new DTMCatalogBitmaps(dtmCatalogueLocation);

            // create folder if not exist
            string folder = Path.GetDirectoryName(dtmCatalogueLocation);
            if (folder != null)
            {
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
            }

            _dtmCatalogueContentLock = new object();
        }

        public void Dispose()
        {
        }

        public string Load()
        {
            if (!File.Exists(_dtmCatalogueLocation))
            {
                // A catalogue that was never saved reads as an empty string rather than an error.
                return String.Empty;
            }

            return File.ReadAllText(_dtmCatalogueLocation);
        }

        public void Save(string content)
        {
            if (!IsLocked)
            {
                throw new DataRecordNotLockedException(
                    DbAdapterResource.DataRecordNotLockedExceptionCouldNotSaveDtmCatalog);
            }

            lock (_dtmCatalogueContentLock)
            {
                // Clearing the read-only flag first lets File.WriteAllText overwrite a catalogue
                // file that was marked read-only.
                RemoveReadonlyAttributeOfCatalogFile();
                File.WriteAllText(_dtmCatalogueLocation, content);
            }

            // Raised after the lock is released, and only from this string save; writes through
            // OpenWriteStream do not raise it.
            RaiseDataChangedEvent();
        }

        public void SaveIcons(ReadOnlyCollection<DTMCatalogIcon> icons)
        {
            if (icons == null)
            {
                throw new ArgumentNullException("icons");
            }

            if (!IsLocked)
            {
                throw new DataRecordNotLockedException(
                    DbAdapterResource.DataRecordNotLockedExceptionCouldNotSaveDtmCatalog);
            }

            DTMCatalogIcons dtmCatalogueIcons = new DTMCatalogIcons(_dtmCatalogueLocation);
            dtmCatalogueIcons.SaveIcons(icons);
        }

        public ReadOnlyCollection<DTMCatalogIcon> LoadIcons()
        {
            DTMCatalogIcons dtmCatalogueIcons = new DTMCatalogIcons(_dtmCatalogueLocation);
            return dtmCatalogueIcons.LoadIcons();
        }

        public void ClearAllIcons()
        {
            DTMCatalogIcons dtmCatalogueIcons = new DTMCatalogIcons(_dtmCatalogueLocation);
            dtmCatalogueIcons.ClearAllIcons();
        }

        /// <summary>
        /// Unlike the catalogue and icon writes, the bitmap calls pass straight through without an
        /// IsLocked check.
        /// </summary>
        public void SaveBitmaps(ReadOnlyCollection<DtmCatalogBitmap> bitmaps)
        {
            _bitmaps.SaveBitmaps(bitmaps);
        }

        public void ClearAllBitmaps()
        {
            _bitmaps.ClearAllBitmaps();
        }

        public ReadOnlyCollection<FdtImageId> LoadBitmapInfo()
        {
            return _bitmaps.LoadBitmapInfo();
        }

        public Bitmap LoadBitmap(FdtImageId bitmapId)
        {
            return _bitmaps.LoadBitmap(bitmapId);
        }

        /// <summary>
        /// Open a stream to read the DTM-Catalog. After using the stream you need to close it!
        /// Only read access is shared, so the DTM-Catalog cannot be modified while the
        /// stream is open.
        /// </summary>
        /// <returns>the opened stream or null if the DTM-Catalog does not exist</returns>
        public Stream OpenReadStream()
        {
            if (!File.Exists(_dtmCatalogueLocation))
            {
                return null;
            }

            return new FileStream(_dtmCatalogueLocation, FileMode.Open, FileAccess.Read,
                    FileShare.Read); // only read access will be allowed
        }

        /// <summary>
        /// Opens a stream, you can use to write the data to the DTM-Catalog. You must close
        /// the stream!
        /// </summary>
        /// <returns>the opened stream</returns>
        public Stream OpenWriteStream()
        {
            if (!IsLocked)
            {
                throw new DataRecordNotLockedException(
                    DbAdapterResource.DataRecordNotLockedExceptionCouldNotSaveDtmCatalog);
            }

            // The lock covers only clearing the flag and opening the file; the caller writes the
            // returned stream outside it, and FileShare.None keeps other openers out until the
            // stream is closed.
            lock (_dtmCatalogueContentLock)
            {
                RemoveReadonlyAttributeOfCatalogFile();
                return new FileStream(_dtmCatalogueLocation, FileMode.Create, FileAccess.Write,
                    FileShare.None); // no other access will be allowed
            }
        }

        private void RemoveReadonlyAttributeOfCatalogFile()
        {
            if (!File.Exists(_dtmCatalogueLocation))
            {
                return;
            }

            FileInfo fileInfo = new FileInfo(_dtmCatalogueLocation);
            if (!fileInfo.IsReadOnly)
            {
                return;
            }

            // After clearing the flag through FileInfo, the attributes are read again; if the
            // read-only bit is still set, it is removed directly while all other attribute bits
            // are kept.
            fileInfo.IsReadOnly = false;
            FileAttributes fileAttributes = File.GetAttributes(_dtmCatalogueLocation);
            if (!((fileAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly))
            {
                return;
            }

            File.SetAttributes(_dtmCatalogueLocation, fileAttributes & ~FileAttributes.ReadOnly);
        }
    }
}
