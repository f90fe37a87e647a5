/*
 * Static predicates and naming helpers for devices, modules and racks. Most predicates classify
 * hardware by family identifier, library category string or hardware category list, and some build
 * on others, as RackAndModuleAreCompatible does with the Nexto and Jet checks. The two Find
 * methods produce a name that no other device or module with a different Id already uses, by
 * adding numeric suffixes.
 */
using Architect.BaseObjects;
using Architect.BaseObjects.Library;
using Architect.Devdesc;
using Architect.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Architect.ArchitectureLevels.DeviceComponents;

namespace Architect.ArchitectureLevels
{
    public static class DeviceHelper
    {
        /// <summary>
        /// A null category list counts as true. Otherwise the hardware needs both the CPU and
        /// power-supply categories, or the DP slave category alone, because &amp;&amp; binds
        /// tighter than ||.
        /// </summary>
        public static bool IsCpuAndPowerSupply(HardwareBase hardware)
        {
            if (hardware.HardwareCategories == null)
            {
                return true;
            }
            return hardware.HardwareCategories.Contains(DeviceCategories.CpuModulesCategory) && hardware.HardwareCategories.Contains(DeviceCategories.PowerSupplyModulesCategory) || hardware.HardwareCategories.Contains(DeviceCategories.DPSlaveCategory);
        }

        /// <summary>
        /// Unlike IsCpuAndPowerSupply, a null category list gives false here. The device must be in
        /// the Nexto family, and the DP slave case does not count.
        /// </summary>
        public static bool IsNextoCpuWithPowerSupply(Device device)
        {
            if (device.Family != Enums.DeviceCategories.NextoFamilyId || device.HardwareCategories == null)
            {
                return false;
            }
            return device.HardwareCategories.Contains(DeviceCategories.CpuModulesCategory) && device.HardwareCategories.Contains(DeviceCategories.PowerSupplyModulesCategory);
        }

        /// <summary>
        /// Extension method; null categories give false.
        /// </summary>
        public static bool IsCpu(this HardwareBase hardware)
        {
            if (hardware.HardwareCategories == null)
            {
                return false;
            }
            return hardware.HardwareCategories.Contains(DeviceCategories.CpuModulesCategory);
        }

        /// <summary>
        /// Matches a name that ends with NX510 followed by exactly one digit, with any prefix
        /// allowed because there is no start anchor. For example, a name ending NX5101 matches,
        /// while NX51012 does not, since $ must follow the single digit.
        /// </summary>
        public static bool IsModbusTcpHead(HardwareBase hardware)
        {
            var nxModbusHeadPattern = $@"NX510\d{{1}}$";
            return Regex.IsMatch(hardware.Name, nxModbusHeadPattern);
        }

        /// <summary>
        /// True only for a DP slave whose internal modules include one whose default name contains
        /// NX9900 or PO9100 anywhere, because the pattern is unanchored.
        /// </summary>
        public static bool IsRedundantProfibusSlave(LibraryDevice device)
        {
            if (device.HardwareCategories != null && device.HardwareCategories.Contains(DeviceCategories.DPSlaveCategory))
            {
                const string profibusRedundantModulePattern = @"NX9900|PO9100";
                return device.InternalModules.Where(module => Regex.IsMatch(module.NameTag.DefaultValue, profibusRedundantModulePattern)).Any();
            }
            return false;
        }

        /// <summary>
        /// Ponto-family remotes use PO9100 and all other remotes use NX9900. The identifier method
        /// below appends _RH to the enum name, giving for example NX9900_RH.
        /// </summary>
        public static ProductModel GetRedundantProfibusModuleModel(Remote remote)
        {
            return IsPonto(remote) ? ProductModel.PO9100 : ProductModel.NX9900;
        }

        public static string GetRedundantProfibusModuleIdentifier(Remote remote)
        {
            return $@"{GetRedundantProfibusModuleModel(remote)}_RH";
        }

        /// <summary>
        /// Any single listed analog, digital or DP module category makes the hardware an I/O
        /// module. Null categories give false through the null-conditional.
        /// </summary>
        public static bool IsIOModule(HardwareBase hardware)
        {
            var allIoCategories = new List<int> { DeviceCategories.AnalogIOInputCategory, DeviceCategories.AnalogIOMiscCategory, DeviceCategories.AnalogIOCategory, DeviceCategories.AnalogIOOutputCategory, DeviceCategories.DigitalIOMiscCategory, DeviceCategories.DigitalIOOutputCategory, DeviceCategories.DigitalIOInputCategory, DeviceCategories.DigitalIOCategory, DeviceCategories.DPModuleCategory };
            var isIo = hardware.HardwareCategories?.Where(category => allIoCategories.Contains(category));
            return isIo != null && isIo.Any();
        }

        public static bool IsNexto(Device device)
        {
            return device.Family == Enums.DeviceCategories.NextoFamilyId;
        }

        public static bool IsNexto(RackInfo rackInfo)
        {
            return rackInfo.Family == Enums.DeviceCategories.NextoFamilyId;
        }

        /// <summary>
        /// Covers both the Jet and Nexto families, when the library category is IO or Module.
        /// </summary>
        public static bool IsNextoModule(Device module)
        {
            return (module.LibraryCategory == "IO" || module.LibraryCategory == "Module") && (module.Family == Enums.DeviceCategories.JetFamilyId || module.Family == Enums.DeviceCategories.NextoFamilyId);
        }

        public static bool IsNextoIO(Device module)
        {
            return module.LibraryCategory == "IO" && module.Family == Enums.DeviceCategories.NextoFamilyId;
        }

        public static bool IsNextoEthernet(Device module)
        {
            return module.HardwareCategories.Contains(DeviceCategories.EthernetModulesCategory) && module.Family == Enums.DeviceCategories.NextoFamilyId;
        }

        public static bool IsNextoDPMaster(Device module)
        {
            return module.HardwareCategories.Contains(DeviceCategories.DPMasterCategory) && module.Family == Enums.DeviceCategories.NextoFamilyId;
        }

        public static bool IsNextoJetIO(Device module)
        {
            return module.LibraryCategory == "IO" && module.Family == Enums.DeviceCategories.JetFamilyId;
        }

        public static bool IsNextoOrJetIO(Device module)
        {
            return module.LibraryCategory == "IO" && (module.Family == Enums.DeviceCategories.JetFamilyId || module.Family == Enums.DeviceCategories.NextoFamilyId);
        }

        public static bool IsPonto(Device device)
        {
            return device.Family == Enums.DeviceCategories.PontoFamilyId;
        }

        public static bool IsPonto(RackInfo rackInfo)
        {
            return rackInfo.Family == Enums.DeviceCategories.PontoFamilyId;
        }

        public static bool IsPontoIO(Device module)
        {
            return module.LibraryCategory == "IO" && module.Family == Enums.DeviceCategories.PontoFamilyId;
        }

        public static bool IsHadronXtorm(RackInfo rackInfo)
        {
            return rackInfo.Family == Enums.DeviceCategories.HadronFamilyId;
        }

        public static bool IsHadronXtormModule(Device module)
        {
            return (module.LibraryCategory == LibraryCategories.IOModulesXtormCategoryName || module.LibraryCategory == LibraryCategories.ModulesXtormCategoryName) && module.Family == Enums.DeviceCategories.HadronFamilyId;
        }

        public static bool IsFieldbusDevice(this HardwareBase hardware)
        {
            if (hardware.HardwareCategories == null)
            {
                return false;
            }
            return hardware.HardwareCategories.Contains(DeviceCategories.DPMasterCategory) || hardware.HardwareCategories.Contains(DeviceCategories.EthernetModulesCategory);
        }

        /// <summary>
        /// Only the first I/O module decides; an empty module list gives false.
        /// </summary>
        public static bool RemoteHasNextoJetIO(Remote remote)
        {
            return remote.IOModules.Any() && IsNextoJetIO(remote.IOModules.First());
        }

        /// <summary>
        /// The rules are applied in order. A rack restricted with ALL accepts no module. A rack
        /// whose restriction is not NONE rejects a Nexto or Jet I/O module with exactly that name.
        /// Otherwise the families must match, or a Jet I/O module may go on a Nexto rack; for
        /// example, a Jet I/O module on a Nexto rack with restriction NONE is accepted.
        /// </summary>
        public static bool RackAndModuleAreCompatible(Device module, RackInfo rackInfo)
        {
            if (rackInfo.RestrictedIOModule == "ALL")
            {
                return false;
            }

            if (rackInfo.RestrictedIOModule != "NONE" && IsNextoOrJetIO(module) && module.Name == rackInfo.RestrictedIOModule)
            {
                return false;
            }

            return module.Family == rackInfo.Family || (IsNexto(rackInfo) && IsNextoJetIO(module));
        }

        /// <summary>
        /// Returns the parsed TypeModbus value boxed as object, or null when the input is null or
        /// does not parse.
        /// </summary>
        public static object ParseProtocol(object selectedProtocolValue)
        {
            if (Enum.TryParse(selectedProtocolValue?.ToString(), out TypeModbus protocol))
            {
                return protocol;
            }

            return null;
        }

        /// <summary>
        /// Normalises the name by removing dots, turning slashes into underscores and keeping only
        /// the text before the first space, so A/B.1 x becomes A_B1. It then tries A_B1, A_B1_1,
        /// A_B1_2 and so on against every device in the active project. A device with the same Id
        /// is not a clash, so a device keeps its own name.
        /// </summary>
        public static string FindUniqueDeviceName(Guid deviceId, string name)
        {
            var repeated = true;
            var id = 0;

            var originalName = name.Replace(".", string.Empty).Replace("/", "_").Split(' ').First();
            var uniqueDeviceName = originalName;

            while (repeated)
            {
                uniqueDeviceName = originalName;
                if (id != 0)
                {
                    uniqueDeviceName = string.Format(CultureInfo.CurrentCulture, "{0}_{1}", uniqueDeviceName, id);
                }

                repeated = false;

                foreach (var availableDevice in ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.AllDevices)
                {
                    if (availableDevice.Name == uniqueDeviceName)
                    {
                        if (availableDevice.Id != deviceId)
                        {
                            repeated = true;
                            break;
                        }
                    }
                }

                if (!repeated)
                {
                    break;
                }

                id++;
            }

            return uniqueDeviceName;
        }

        /// <summary>
        /// Uses the same normalising and numbering as FindUniqueDeviceName, but compares only
        /// against the modules of modularDevice. Those modules are copied into a list once, before
        /// the search.
        /// </summary>
        public static string FindUniqueModuleName(Guid moduleId, string name, ModularDevice modularDevice)
        {
            var allModules = modularDevice.Modules.ToList();

            bool repeated = true;
            int id = 0;

            var originalName = name.Replace(".", string.Empty).Replace("/", "_").Split(' ').First();
            var uniqueModuleName = originalName;

            while (repeated)
            {
                uniqueModuleName = originalName;
                if (id != 0)
                {
                    uniqueModuleName = string.Format(CultureInfo.CurrentCulture, "{0}_{1}", uniqueModuleName, id);
                }

                repeated = false;

                foreach (var availableDevice in allModules)
                {
                    if (availableDevice.Name == uniqueModuleName)
                    {
                        if (availableDevice.Id != moduleId)
                        {
                            repeated = true;
                            break;
                        }
                    }
                }

                if (!repeated)
                {
                    break;
                }

                id++;
            }

            return uniqueModuleName;
        }
    }
}
