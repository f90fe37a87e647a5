/*
 * Persists catalogue icons on disk in an "Icons" folder next to the catalogue file, with one sub
 * folder per device type named after its TypeInfoId GUID. Saving groups the incoming icons by
 * TypeInfoId into DeviceIcons objects. Each of those writes an IconId.map JSON file plus one .ico
 * file per icon, and the map links each icon's Id to a freshly generated GUID used as its file
 * name. Loading walks every sub folder, rebuilds a DeviceIcons from the folder name, and reads
 * icons through the map, or by file name when no map exists. Clearing deletes the sub folders but
 * keeps the Icons folder itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using OEMFDTContainer.Runtime.Callbacks;
using OEMFDTContainer.Runtime.Exceptions;

namespace SydaRio.FdtContainer.DbAdapter
{
    internal class DTMCatalogIcons
    {
        /// <summary>
        /// Root "Icons" folder, derived once from the catalogue location; null only when the
        /// location yields no directory name, such as a root path.
        /// </summary>
        private readonly string _iconPath;

        public DTMCatalogIcons(string dtmCatalogueLocation)
        {
            _iconPath = GetIconPath(dtmCatalogueLocation);
        }

        /// <summary>
        /// Creates a sub folder for each device type, and writes the device icons (*.ico)
        /// inside that folder.
        /// </summary>
        /// <param name="icons">The icons to store.</param>
        public void SaveIcons(ReadOnlyCollection<DTMCatalogIcon> icons)
        {
            if (icons == null)
            {
                throw new ArgumentNullException("icons");
            }

            // Grouping first means each device type folder is written once with all its icons, so
            // its map file covers every icon of that type.
            IEnumerable<DeviceIcons> deviceIcons = CollectIconByDevice(icons);
            foreach (DeviceIcons deviceIcon in deviceIcons)
            {
                deviceIcon.Save();
            }
        }

        /// <summary>
        /// Collect all device icons (*.ico) from the device type sub folders.
        /// </summary>
        /// <returns>A read only collection of DTMCatalogIcons.</returns>
        public ReadOnlyCollection<DTMCatalogIcon> LoadIcons()
        {
            List<DTMCatalogIcon> catalogIcons = new List<DTMCatalogIcon>();
            if (Directory.Exists(_iconPath))
            {
                // Every sub folder is treated as a device type folder; a name that does not parse
                // as a GUID makes DeviceIcons.Load throw DBAdapterRecordReadException, which ends
                // the whole load.
                string[] iconDirectories
                    = Directory.GetDirectories(_iconPath);
                foreach (string directory in iconDirectories)
                {
                    LoadDeviceIcons(directory, catalogIcons);
                }
            }

            return catalogIcons.AsReadOnly();
        }

        /// <summary>
        /// Deletes all device type sub folders incl. their device icons (*.ico).
        /// </summary>
        public void ClearAllIcons()
        {
            if (!Directory.Exists(_iconPath))
            {
                return;
            }

            var iconDirectories = Directory.GetDirectories(_iconPath);
            foreach (string directory in iconDirectories)
            {
                // A folder that cannot be deleted because of an IO error or denied access is
                // skipped silently, and the remaining folders are still tried.
                try
                {
                    Directory.Delete(directory, true);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        /// <summary>
        /// For "Data\Catalog.xml" this returns "Data\Icons"; a bare file name has an empty
        /// directory name and gives "Icons", relative to the working directory.
        /// </summary>
        private static string GetIconPath(string dtmCatalogueLocation)
        {
            string folder = Path.GetDirectoryName(dtmCatalogueLocation);
            if (folder != null)
            {
                string iconFolder = Path.Combine(folder, "Icons");
                return iconFolder;
            }

            return null;
        }

        private static void LoadDeviceIcons(string directory,
                List<DTMCatalogIcon> catalogIcons)
        {
            // A folder that disappeared after the listing is skipped instead of failing the load.
            if (!Directory.Exists(directory))
            {
                return;
            }

            DeviceIcons deviceIcons = DeviceIcons.Load(directory);
            catalogIcons.AddRange(deviceIcons.Icons);
        }

        /// <summary>
        /// This method collects all icons from one device type.
        /// </summary>
        /// <param name="icons">Icons used in all device types.</param>
        /// <returns>A collection of DeviceIcons - one per device type.</returns>
        private IEnumerable<DeviceIcons> CollectIconByDevice(
                IEnumerable<DTMCatalogIcon> icons)
        {
            // Keyed by TypeInfoId so icons of one device type end up in one DeviceIcons whatever
            // their input order; icons A and C of type T1 and B of type T2 yield two entries, with
            // T1 holding A and C.
            Dictionary<Guid, DeviceIcons> deviceIcons = new Dictionary<Guid, DeviceIcons>();

            foreach (DTMCatalogIcon icon in icons)
            {
                Guid typeInfoId = icon.TypeInfoId;
                DeviceIcons currentDeviceIcons;

                if (!deviceIcons.TryGetValue(typeInfoId, out currentDeviceIcons))
                {
                    currentDeviceIcons = new DeviceIcons(_iconPath, icon.TypeInfoId);
                    deviceIcons.Add(typeInfoId, currentDeviceIcons);
                }

                currentDeviceIcons.Add(icon);
            }

            return deviceIcons.Values.ToList();
        }

        /// <summary>
        /// Provides necessary functionality to store and pick up icons for one device type.
        /// </summary>
        private class DeviceIcons
        {
            private const string MapFileName = "IconId.map";
            private readonly Guid _typeInfoId;
            private readonly string _baseFolder;
            /// <summary>
            /// Maps each icon's catalogue Id to the GUID string used as its file name without
            /// ".ico"; entries are only ever added.
            /// </summary>
            private readonly Dictionary<string, string> _iconMap;
            private readonly List<DTMCatalogIcon> _icons;

            public DeviceIcons(string iconPath, Guid typeInfoId)
            {
                _typeInfoId = typeInfoId;
                // The folder name is the GUID in "D" format (hyphenated, no braces), which is the
                // form Load parses back from the folder name.
                _baseFolder = Path.Combine(iconPath, _typeInfoId.ToString("D"));
                _iconMap = new Dictionary<string, string>();
                _icons = new List<DTMCatalogIcon>();
            }

            public ReadOnlyCollection<DTMCatalogIcon> Icons
            {
                get { return _icons.AsReadOnly(); }
            }

            /// <summary>
            /// Loads a single device icon path (typeInfoId folder).
            /// </summary>
            /// <param name="deviceIconPath">The device icon path to load.</param>
            /// <returns>A DeviceIcons object.</returns>
            public static DeviceIcons Load(string deviceIconPath)
            {
                if (deviceIconPath == null)
                {
                    throw new ArgumentNullException("deviceIconPath");
                }

                try
                {
                    DirectoryInfo deviceIconDirectoryInfo
                        = new DirectoryInfo(deviceIconPath);
                    // Any parse failure of the folder name is wrapped by the catch below.
                    Guid typeInfoId = new Guid(deviceIconDirectoryInfo.Name);
                    // With no parent, the base folder becomes the GUID name alone, which is a
                    // relative path.
                    string iconFolder = deviceIconDirectoryInfo.Parent != null
                            ? deviceIconDirectoryInfo.Parent.FullName
                            : string.Empty;

                    DeviceIcons deviceIcons = new DeviceIcons(iconFolder, typeInfoId);
                    deviceIcons.LoadIcons();
                    return deviceIcons;
                }
                catch (Exception e)
                {
                    // Every failure while loading, including a missing icon file or an unreadable
                    // map, surfaces as DBAdapterRecordReadException with the original exception as
                    // inner.
                    throw new DBAdapterRecordReadException(
                        DbAdapterResource.DbAdapterRecordReadExceptionErrorWhileLoadingIconFromCatalog, e);
                }
            }

            public void Add(DTMCatalogIcon catalogIcon)
            {
                if (catalogIcon == null)
                {
                    throw new ArgumentNullException("catalogIcon");
                }

                if (catalogIcon.TypeInfoId != _typeInfoId)
                {
                    throw new ArgumentException("Added icon of different device type.",
                        "catalogIcon");
                }

                // Duplicate Ids within one device type are logged and dropped, so the first icon
                // with that Id wins; this also keeps _iconMap.Add from throwing on a repeated key.
                if (_icons.Exists(i => i.Id == catalogIcon.Id))
                {
                    Trace.TraceError(
                        "The catalog icon ID [{0}] was used more than once in the device type [{1}].",
                        catalogIcon.Id, _typeInfoId);
                    return;
                }

                // Each added icon gets a new random file name, so saving the same icons twice
                // writes them under different names; .ico files already in the folder are not
                // removed here.
                _iconMap.Add(catalogIcon.Id, Guid.NewGuid().ToString("D"));
                _icons.Add(catalogIcon);
            }

            public void Save()
            {
                try
                {
                    if (!Directory.Exists(_baseFolder))
                    {
                        Directory.CreateDirectory(_baseFolder);
                    }

                    // The map is written before the icons, and both open with FileMode.Create, so
                    // an existing map and any file with the same name are overwritten.
                    SaveIconMap();
                    SaveIcons();
                }
                catch (Exception e)
                {
                    throw new DBAdapterRecordWriteException("Failed to save an icon.", e);
                }
            }

            /// <summary>
            /// Returns null instead of throwing when the file is missing or cannot be read because
            /// of an IO or access error; other exceptions, such as one from the Icon constructor,
            /// propagate.
            /// </summary>
            private static Icon LoadIconFromFile(string filename)
            {
                if (!Path.IsPathRooted(filename))
                {
                    throw new ArgumentException("Filename must be an absolute path.",
                        "filename");
                }

                try
                {
                    if (!File.Exists(filename))
                    {
                        return null;
                    }

                    using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
                    {
                        System.Drawing.Icon icon = new Icon(fs);
                        return icon;
                    }
                }
                catch (IOException)
                {
                    return null;
                }
                catch (UnauthorizedAccessException)
                {
                    return null;
                }
            }

            private string GetMapFilePath()
            {
                return Path.Combine(_baseFolder, MapFileName);
            }

            private void SaveIconMap()
            {
                string mapFilename = GetMapFilePath();

                // DataContractJsonSerializer writes the dictionary in its default form, a JSON
                // array of objects with Key and Value members, and LoadIconMap reads that same
                // form back.
                DataContractJsonSerializer dcjs = new DataContractJsonSerializer(_iconMap.GetType());
                using (FileStream fileStream
                        = new FileStream(mapFilename, FileMode.Create, FileAccess.Write))
                {
                    dcjs.WriteObject(fileStream, _iconMap);
                }
            }

                        private void LoadIconMap()
            {
                string mapFilename = GetMapFilePath();
                using (FileStream fileStream
                        = new FileStream(mapFilename, FileMode.Open, FileAccess.Read))
                {
                    DataContractJsonSerializer dcjs
                        = new DataContractJsonSerializer(typeof(Dictionary<string, string>));
                    try
                    {
                        // Entries are copied into the existing _iconMap, so a key that is already
                        // present would throw and be reported as an invalid map format.
                        var iconMap = (Dictionary<string, string>)dcjs.ReadObject(fileStream);

                        foreach (KeyValuePair<string, string> kv in iconMap)
                        {
                            _iconMap.Add(kv.Key, kv.Value);
                        }
                    }
                    catch (Exception e)
                    {
                        throw new DBAdapterRecordReadException(
                            "Invalid icon id map file format.", e);
                    }
                }
            }

            private void SaveIcons()
            {
                foreach (DTMCatalogIcon catalogIcon in _icons)
                {
                    string originalId = catalogIcon.Id;
                    // Every icon in _icons was registered in _iconMap by Add, so this lookup finds
                    // its file name.
                    string iconId = _iconMap[originalId];
                    string iconFilename = Path.Combine(_baseFolder, iconId + ".ico");

                    using (FileStream fileStream
                            = new FileStream(iconFilename, FileMode.Create, FileAccess.Write))
                    {
                        catalogIcon.Icon.Save(fileStream);
                    }
                }
            }

            private void LoadIcons()
            {
                // When the map file exists, it decides which icons belong to the type; without it,
                // every .ico file at the top of the folder is loaded.
                if (File.Exists(GetMapFilePath()))
                {
                    LoadWithMapFile();
                }
                else
                {
                    LoadWithoutMapFile();
                }
            }

            private void LoadWithMapFile()
            {
                LoadIconMap();
                // The map key is the icon Id and the value is the file name, so they are passed in
                // swapped order to LoadIcon(fileName, iconId).
                foreach (KeyValuePair<string, string> iconMap in _iconMap)
                {
                    LoadIcon(iconMap.Value, iconMap.Key);
                }
            }

            private void LoadWithoutMapFile()
            {
                string[] iconFilenames = Directory.GetFiles(_baseFolder, "*.ico",
                        SearchOption.TopDirectoryOnly);

                foreach (string iconFilename in iconFilenames)
                {
                    // Without a map, the file name itself becomes the icon Id, and a fresh GUID is
                    // recorded as its file name; a later Save of these icons therefore writes them
                    // under new names.
                    string newIconId = Path.GetFileNameWithoutExtension(iconFilename);

                    LoadIcon(newIconId, newIconId);

                    if (newIconId != null)
                    {
                        _iconMap.Add(newIconId, Guid.NewGuid().ToString("D"));
                    }
                }
            }

            private void LoadIcon(string fileName, string iconId)
            {
                string iconFilename = Path.Combine(_baseFolder, fileName + ".ico");

                // A map entry pointing to a missing file is an error rather than a skip; this
                // exception is raised outside the try below but is still wrapped by the catch in
                // Load.
                if (!File.Exists(iconFilename))
                {
                    throw new InvalidOperationException(
                        DbAdapterResource.InvalidOperationExceptionInvalidIconFileNamesStoredInCatalogDirectory);
                }

                try
                {
                    // Icon is null when the file became unreadable after the existence check, and
                    // the record is still added with that null icon.
                    Icon icon = LoadIconFromFile(iconFilename);
                    DTMCatalogIcon catalogIcon = new DTMCatalogIcon(_typeInfoId, iconId, icon);

                    _icons.Add(catalogIcon);
                }
                catch (Exception e)
                {
                    throw new DBAdapterRecordReadException(
                        DbAdapterResource.DbAdapterRecordReadExceptionErrorWhileLoadingIconFromCatalog, e);
                }
            }
        }
    }
}
