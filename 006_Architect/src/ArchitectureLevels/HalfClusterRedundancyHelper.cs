using Architect.ArchitectureLevels.DeviceComponents;
using Architect.BaseObjects;
using Architect.Enums;
using Architect.Networks;
using System.Linq;
using System.Text.RegularExpressions;

namespace Architect.ArchitectureLevels
{
    /// <summary>
    /// Helper methods and fields for recognizing half-cluster redundancy devices.
    /// </summary>
    public static class HalfClusterRedundancyHelper
    {
        /// <summary>
        /// Short name of the redundancy panel device.
        /// </summary>
        public const string RedundancyPanelName = "PX2612";

        /// <summary>
        /// Description of the redundancy panel device.
        /// </summary>
        public const string RedundancyPanelDescription = "Redundancy Control Panel";

        /// <summary>
        /// Regex for recognizing redundant CPU devices.
        /// </summary>
        private const string RedundantCpuNamePattern = "NX3030$";

        /// <summary>
        /// Part of a description for half-cluster devices.
        /// </summary>
        private const string HalfClusterDescriptionToInsert = " Half-Cluster Redundant";

        /// <summary>
        /// Part of a description for half-cluster devices subset with a redundancy panel.
        /// </summary>
        private const string HalfClusterWithPanelDescriptionToInsert = " Half-Cluster Redundant with Panel";

        /// <summary>
        /// Gets the short name for the half-cluster device from the parent controller's name.
        /// </summary>
        public static string GetHalfClusterName(string controllerName)
        {
            // Joining with an empty separator is plain concatenation. For example, "NX3030"
            // becomes "NX3030 Half-Cluster Redundant", since the suffix already starts with a
            // space.
            return string.Join(string.Empty, controllerName, HalfClusterDescriptionToInsert);
        }

        /// <summary>
        /// Gets the short name for the half-cluster with panel device subset from the parent controller's name.
        /// </summary>
        public static string GetHalfClusterWithPanelName(string controllerName)
        {
            return string.Join(string.Empty, controllerName, HalfClusterWithPanelDescriptionToInsert);
        }

        /// <summary>
        /// Checks if the given module has any active protocols for half-cluster connections.
        /// </summary>
        public static bool IsRedundancyLinkModule(PlcModule plcModule)
        {
            var halfClusterConnections = plcModule.ProtocolInstances.Where(protocol => protocol is HalfClusterConnection);
            // Where never returns null, so the effective test is whether at least one protocol
            // instance is a HalfClusterConnection.
            return halfClusterConnections != null && halfClusterConnections.Any();
        }

        /// <summary>
        /// Checks if the given device name references a redundant Nexto CPU device type.
        /// </summary>
        public static bool IsRedundantCpu(string cpuName)
        {
            // The pattern is anchored only at the end, so any name ending in "NX3030" matches,
            // including ones with a prefix. A null name throws.
            return Regex.IsMatch(cpuName, RedundantCpuNamePattern);
        }

        /// <summary>
        /// Checks if the device is in half-cluster redundancy.
        /// </summary>
        public static bool IsRedundantDevice(ArchitectureLevelDevice device)
        {
            // Both half-cluster variants count, with and without panel. Any other RedundancyType
            // is not redundant.
            return device.RedundancyType == RedundancyType.HalfClusterRedundant || device.RedundancyType == RedundancyType.HalfClusterRedundantWithPanel;
        }

        /// <summary>
        /// Creates a half-cluster-redundancy panel device instance.
        /// </summary>
        public static RedundancyPanel CreateRedundancyPanel()
        {
            // The panel gets only the middle text of the localized description, with empty strings
            // on both sides, and always sits on the control level.
            return new RedundancyPanel(RedundancyPanelName, new LocalizedString(string.Empty, RedundancyPanelDescription, string.Empty), LevelType.Control, DeviceCategories.NextoFamilyId);
        }
    }
}
