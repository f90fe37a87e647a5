/*
 * Describes the rack models of the hardware catalog and holds static lookups that map racks and
 * modules to images. The constructor derives icon, slot count and three capability flags from the
 * RackType alone, and Description builds its text from those derived values, so they stay
 * consistent only while those properties are not set separately afterwards. Static helpers search
 * LibraryWorker.RacksRepository by family or by type name, pick a default rack per family and
 * choose a module image from its family and hardware categories.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Media.Imaging;
using Architect.ArchitectureLevels.DeviceComponents;
using Architect.Enums;
using Architect.Properties;

namespace Architect.BaseObjects.Library
{
    public class CommonRackInfo
    {
        public const Double DefaultFontSize = 14;
        public const Double DefaultScalingRatio = 0.53;

        /// <summary>
        /// Built once when the type is first used and shared by every instance; PontoRack has no
        /// entry, so GetImage gives it an empty BitmapImage.
        /// </summary>
        private static readonly Dictionary<RackType, BitmapImage> RackIconsRepository = new Dictionary<RackType, BitmapImage>
        {
            { RackType.NX9000, new BitmapImage(new Uri("pack://application:,,,/Images/Racks/rack_08_slots.png", UriKind.RelativeOrAbsolute)) },
            { RackType.NX9001, new BitmapImage(new Uri("pack://application:,,,/Images/Racks/rack_12_slots.png", UriKind.RelativeOrAbsolute)) },
            { RackType.NX9002, new BitmapImage(new Uri("pack://application:,,,/Images/Racks/rack_16_slots.png", UriKind.RelativeOrAbsolute)) },
            { RackType.NX9003, new BitmapImage(new Uri("pack://application:,,,/Images/Racks/rack_24_slots.png", UriKind.RelativeOrAbsolute)) },
            { RackType.NX9010, new BitmapImage(new Uri("pack://application:,,,/Images/Racks/rack_no_hotswap.png", UriKind.RelativeOrAbsolute)) },
            { RackType.NX9020, new BitmapImage(new Uri("pack://application:,,,/Images/Racks/rack_no_connectors.png", UriKind.RelativeOrAbsolute)) },
        };

        /// <summary>
        /// Only model, type, consumption and family come from the caller; the other properties are
        /// computed from rackType. For NX9020 this gives 2 slots, no hot swap, no bus expansion and
        /// no bus connectors.
        /// </summary>
        public CommonRackInfo(String model, RackType rackType, Int32 currentConsumption, Guid family)
        {
            Model = model;
            RackType = rackType;
            CurrentConsumption = currentConsumption;
            Family = family;
            RackIcon = GetImage(rackType);
            NumberOfSlots = GetSlots(rackType);
            DefineBooleanParameters(rackType);
        }

        /// <summary>
        /// Returns the same dictionary object, not a copy, so a change made through it affects
        /// every later lookup.
        /// </summary>
        public static Dictionary<RackType, BitmapImage> RackIcons => RackIconsRepository;

        /// <summary>
        /// Each of these Uri properties builds a new Uri on every read.
        /// </summary>
        public static Uri DefaultTwoSlotModuleLocation => new Uri("pack://application:,,,/Images/Modules/nexto_cpu_head_two_slots.png", UriKind.RelativeOrAbsolute);

        public static Uri SmallDisplayTwoSlotModuleLocation => new Uri("pack://application:,,,/Images/Modules/nexto_small_display_two_slots.png", UriKind.RelativeOrAbsolute);

        public static Uri IOTwoSlotModuleLocation => new Uri("pack://application:,,,/Images/Modules/nexto_io_two_slots.png", UriKind.RelativeOrAbsolute);

        public static Uri IOOneSlotModuleLocation => new Uri("pack://application:,,,/Images/Modules/nexto_io_one_slot.png", UriKind.RelativeOrAbsolute);

        public static Uri NextoJetIOOneSlotModuleLocation => new Uri("pack://application:,,,/Images/Modules/nexto_jet_io_one_slot.png", UriKind.RelativeOrAbsolute);

        public static Uri PontoHeadLocation => new Uri("pack://application:,,,/Images/Modules/ponto_head.png", UriKind.RelativeOrAbsolute);

        public static Uri PontoModuleLocation => new Uri("pack://application:,,,/Images/Modules/ponto_module.png", UriKind.RelativeOrAbsolute);

        public String Model { get; set; }

        public String Description
        {
            get
            {
                // NX9010 has bus connectors but no hot swap, so it yields the backplane text
                // formatted with 8 slots, then a space and the no-hot-swap appendix. NX9020 has no
                // bus connectors and yields only the no-connectors text, with no appendix.
                var baseDescription = HasBusConnectors ?
                    string.Format(CultureInfo.CurrentCulture, Resources.CommonRackInfo_DescriptionDefaultBackPlaneRack, NumberOfSlots) :
                    string.Format(CultureInfo.CurrentCulture, Resources.CommonRackInfo_DescriptionNoBusConnectors);

                return !HasHotSwapSupport && HasBusConnectors
                    ? string.Join(" ", baseDescription, string.Format(CultureInfo.CurrentCulture, Resources.CommonRackInfo_DescriptionNoHotSwapAppendix))
                    : baseDescription;
            }
        }

        public RackType RackType { get; set; }

        public BitmapImage RackIcon { get; set; }

        public Int32 CurrentConsumption { get; set; }

        public Int32 NumberOfSlots { get; set; }

        public Guid Family { get; set; }

        public Boolean HasBusExpansionSupport { get; set; }

        public Boolean HasHotSwapSupport { get; set; }

        public Boolean HasBusConnectors { get; set; }

        /// <summary>
        /// Gets an icon to represent a provided module in the Explorer.
        /// </summary>
        public static BitmapImage GetModuleIcon(PlcModule plcModule)
        {
            // Nexto modules are matched in order: CPU, power supply or DP slave take the two-slot
            // head image; otherwise DP master, special or Ethernet take the small-display image;
            // any other module uses the two-slot I/O image when NumberOfSlots is exactly 2 and the
            // one-slot I/O image for every other count.
            if (plcModule.Family == DeviceCategories.NextoFamilyId)
            {
                return new BitmapImage(
                    (plcModule.HardwareCategories.Contains(DeviceCategories.CpuModulesCategory)
                    || plcModule.HardwareCategories.Contains(DeviceCategories.PowerSupplyModulesCategory)
                    || plcModule.HardwareCategories.Contains(DeviceCategories.DPSlaveCategory))
                        ? DefaultTwoSlotModuleLocation
                        : (plcModule.HardwareCategories.Contains(DeviceCategories.DPMasterCategory)
                        || plcModule.HardwareCategories.Contains(DeviceCategories.SpecialModulesCategory)
                        || plcModule.HardwareCategories.Contains(DeviceCategories.EthernetModulesCategory))
                            ? SmallDisplayTwoSlotModuleLocation
                            : plcModule.NumberOfSlots == 2
                                ? IOTwoSlotModuleLocation
                                : IOOneSlotModuleLocation
                    );
            }

            // Every Jet module gets the same image, whatever its categories.
            if (plcModule.Family == DeviceCategories.JetFamilyId)
            {
                return new BitmapImage(NextoJetIOOneSlotModuleLocation);
            }

            // Ponto modules show the head image only for the DP slave category; all others get the
            // generic Ponto module image.
            if (plcModule.Family == DeviceCategories.PontoFamilyId)
            {
                return new BitmapImage(plcModule.HardwareCategories.Contains(DeviceCategories.DPSlaveCategory) ? PontoHeadLocation : PontoModuleLocation);
            }

            // Families not handled above get an empty image, never null; each call creates a new
            // BitmapImage.
            return new BitmapImage();
        }

        /// <summary>
        /// Gets a default rack for a provided hardware family.
        /// </summary>
        public static RackInfo GetDefaultFamilyRack(Guid familyId)
        {
            // Only Nexto and Ponto have a default rack; any other family returns null, so callers
            // must check the result.
            if (familyId == DeviceCategories.NextoFamilyId)
            {
                return new RackInfo(RackType.NX9000, familyId);
            }

            if (familyId == DeviceCategories.PontoFamilyId)
            {
                return new RackInfo(RackType.PontoRack, familyId);
            }

            return null;
        }

        /// <summary>
        /// Gets racks of a provided hardware family.
        /// </summary>
        public static IEnumerable<CommonRackInfo> GetRacksByFamily(Guid familyId)
        {
            // Iterator method: the search runs only when the result is enumerated and reads the
            // repository as it stands at that moment; no match gives an empty sequence.
            foreach (var rack in LibraryWorker.RacksRepository.Values)
            {
                if (familyId == rack.Family)
                {
                    yield return rack;
                }
            }
        }

        /// <summary>
        /// Gets racks by types.
        /// </summary>
        public static IEnumerable<CommonRackInfo> GetRacksByTypes(IList<String> types)
        {
            foreach (var rack in LibraryWorker.RacksRepository.Values)
            {
                // Matches against the enum member name from RackType.ToString(), such as "NX9001",
                // not against a model or description.
                if (types.Contains(rack.RackType.ToString()))
                {
                    yield return rack;
                }
            }
        }

        /// <summary>
        /// Gets rack by types.
        /// </summary>
        public static CommonRackInfo GetRackByType(String type)
        {
            // Returns the first rack, in the repository's enumeration order, whose type name
            // equals type exactly, or null when none does.
            foreach (var rack in LibraryWorker.RacksRepository.Values)
            {
                if (type == rack.RackType.ToString())
                {
                    return rack;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the number of slots.
        /// </summary>
        public static Int32 GetSlots(RackType rackType)
        {
            // NX9000 and NX9010 both report 8 slots; PontoRack and any type not listed report 0.
            switch (rackType)
            {
                case RackType.NX9000:
                case RackType.NX9010:
                    return 8;
                case RackType.NX9001:
                    return 12;
                case RackType.NX9002:
                    return 16;
                case RackType.NX9003:
                    return 24;
                case RackType.NX9020:
                    return 2;
                case RackType.PontoRack:
                    return 0;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Returns a list of rack types.
        /// </summary>
        public static IEnumerable<RackType> RackTypeList()
        {
            // A new list on each call, in a fixed order in which NX9020 comes second; PontoRack is
            // not included.
            var rackType = new List<RackType>
            {
                RackType.NX9000,
                RackType.NX9020,
                RackType.NX9001,
                RackType.NX9002,
                RackType.NX9003,
                RackType.NX9010,
            };

            return rackType;
        }

        public override string ToString()
        {
            return Model + ": " + Description;
        }

        /// <summary>
        /// Returns the instance stored in the dictionary, so all racks of one type share a single
        /// BitmapImage; unknown types get a fresh empty image.
        /// </summary>
        private static BitmapImage GetImage(RackType rackType)
            => RackIcons.TryGetValue(rackType, out var image) ? image : new BitmapImage();

        private void DefineBooleanParameters(RackType rackType)
        {
            // All three flags start true, so every type not named in the switch, PontoRack
            // included, counts as fully capable.
            HasBusExpansionSupport = true;
            HasHotSwapSupport = true;
            HasBusConnectors = true;

            switch (rackType)
            {
                // NX9010 keeps its bus connectors but loses hot swap and bus expansion.
                case RackType.NX9010:
                    HasHotSwapSupport = false;
                    HasBusExpansionSupport = false;
                    break;

                case RackType.NX9020:
                    HasHotSwapSupport = false;
                    HasBusExpansionSupport = false;
                    HasBusConnectors = false;
                    break;
            }
        }
    }
}
