/*
 * Stores single objects as JSON files and bundles a set of such files into one GZip archive, then
 * unpacks it again. The archive is a flat run of records. Each record holds a name length, the
 * UTF-16 file name, a content length and the raw bytes, so only file names, not folders, survive a
 * round trip. Unpacking resolves every name against the target folder and refuses names that would
 * land outside it.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Json;
using System.Text;

namespace DataManagement.PersistencyContexts
{
    public static class LocalFilesManager
    {
        /// <summary>
        /// Copies the whole file into a memory stream and rewinds it before deserializing, so the
        /// JSON serializer reads from the start; a missing file throws from the FileStream
        /// constructor to the caller.
        /// </summary>
        internal static T LoadObject<T>(string objectPathAndName)
        {
            using (MemoryStream tempStream = new MemoryStream())
            using (FileStream sourceStream = new FileStream(objectPathAndName, FileMode.Open, FileAccess.Read))
            {
                byte[] buffer = new byte[sourceStream.Length];
                sourceStream.Read(buffer, 0, (int)sourceStream.Length);
                tempStream.Write(buffer, 0, (int)sourceStream.Length);
                tempStream.Position = 0;

                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                return (T)serializer.ReadObject(tempStream);
            }
        }

        internal static void CreateCompressedFile(string[] filePaths, string projectPathAndName)
        {
            using (MemoryStream tempStream = new MemoryStream())
            {
                foreach (var item in filePaths)
                {
                    FileInfo fileToCompress = new FileInfo(item);

                    byte[] fileName = Encoding.Unicode.GetBytes(fileToCompress.Name);
                    byte[] fileNameLength = BitConverter.GetBytes(fileName.Length);
                    using (FileStream originalFileStream = fileToCompress.OpenRead())
                    {
                        byte[] fileContentLength = BitConverter.GetBytes(originalFileStream.Length);
                        // Example record for a file named a.json: 4 bytes holding 12 (six UTF-16
                        // characters), the 12 name bytes, 8 bytes holding the content length as a
                        // long, then the content; CreateDecompressedFiles reads the fields back in
                        // this order and these widths.
                        tempStream.Write(fileNameLength, 0, fileNameLength.Length);
                        tempStream.Write(fileName, 0, fileName.Length);
                        tempStream.Write(fileContentLength, 0, fileContentLength.Length);
                        originalFileStream.CopyTo(tempStream);
                    }
                }

                // Rewinds so the whole payload is copied into the compressor; File.Create
                // truncates an existing archive, and disposing the GZipStream writes the
                // compressed tail before the file closes.
                tempStream.Position = 0;
                using (FileStream compressedFileStream = File.Create(projectPathAndName))
                using (GZipStream compressionStream = new GZipStream(compressedFileStream, CompressionMode.Compress))
                {
                    tempStream.CopyTo(compressionStream);
                }
            }
        }

        /// <summary>
        /// Unpacks an archive made by CreateCompressedFile into projectPath, overwriting same-named
        /// files; the archive is first decompressed fully into memory because GZipStream cannot
        /// seek or report a length.
        /// </summary>
        internal static void CreateDecompressedFiles(string projectPath, string projectPathAndName)
        {
            using (FileStream compressedFileStream = File.OpenRead(projectPathAndName))
            using (GZipStream decompressionStream = new GZipStream(compressedFileStream, CompressionMode.Decompress))
            using (MemoryStream tempStream = new MemoryStream())
            {
                decompressionStream.CopyTo(tempStream);
                tempStream.Position = 0;
                // Sized to the 4-byte int name length and 8-byte long content length of each
                // record.
                byte[] headerBytes = new byte[4];
                byte[] contentBytes = new byte[8];

                // One record per pass; an empty payload ends the loop at once and writes nothing.
                while (tempStream.Position != tempStream.Length)
                {
                    tempStream.Read(headerBytes, 0, headerBytes.Length);
                    byte[] fileName = new byte[BitConverter.ToInt32(headerBytes, 0)];
                    tempStream.Read(fileName, 0, fileName.Length);
                    string fileString = Encoding.Unicode.GetString(fileName);

                    tempStream.Read(contentBytes, 0, contentBytes.Length);
                    byte[] file = new byte[BitConverter.ToInt64(contentBytes, 0)];
                    tempStream.Read(file, 0, file.Length);

                    // GetEntryPath throws InvalidDataException for a name escaping projectPath,
                    // which stops the remaining records.
                    File.WriteAllBytes(LocalFilesManager.GetEntryPath(projectPath, fileString), file);
                }
            }
        }

        /// <summary>
        /// Resolves entryName under basePath; a null or empty base means the current folder. The
        /// base gets exactly one trailing separator so that C:\proj does not accept C:\project2\x.
        /// An entry such as ..\x.json resolves beside the base and is rejected. The prefix test
        /// ignores case.
        /// </summary>
        private static string GetEntryPath(string basePath, string entryName)
        {
            string baseFullPath = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string entryFullPath = Path.GetFullPath(Path.Combine(baseFullPath, entryName));
            if (!entryFullPath.StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException(string.Format(CultureInfo.CurrentCulture, "Entry '{0}' lies outside the project folder.", entryName));
            }

            return entryFullPath;
        }

        internal static void CreateObjectFile<T>(T projectComponent, string objectPathAndName)
        {
            // Creates a missing parent folder so the FileStream can open the path; FileMode.Create
            // then replaces any earlier file.
            string directoryPathName = Directory.GetParent(objectPathAndName).FullName;
            if (!Directory.Exists(directoryPathName))
            {
                Directory.CreateDirectory(directoryPathName).Refresh();
            }

            using (MemoryStream tempStream = new MemoryStream())
            using (FileStream filestream = new FileStream(objectPathAndName, FileMode.Create, FileAccess.Write))
            {
                // Uses the runtime type rather than T, so a derived instance is written with its
                // own contract; a null component throws here.
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(projectComponent.GetType());
                serializer.WriteObject(tempStream, projectComponent);
                tempStream.Position = 0;
                tempStream.CopyTo(filestream);
            }
        }

        /// <summary>
        /// A path that fails with an access or I/O error is passed over and the loop goes on with
        /// the next; File.Delete does not throw for a file that is already gone.
        /// </summary>
        internal static void DeleteObjectFiles(string[] filePaths)
        {
            foreach (var filePath in filePaths)
            {
                try
                {
                    File.Delete(filePath);
                }
                catch (UnauthorizedAccessException exception)
                {
                    string.Format(CultureInfo.CurrentCulture, "{0}{1}{2}", filePath, Environment.NewLine, exception.Message);
                }
                catch (IOException exception)
                {
                    string.Format(CultureInfo.CurrentCulture, "{0}{1}{2}", filePath, Environment.NewLine, exception.Message);
                }
            }
        }
    }
}
