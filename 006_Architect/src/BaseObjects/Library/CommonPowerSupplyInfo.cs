using Architect.Devdesc;
using Architect.Enums;
using System;
using System.Collections.Generic;

namespace Architect.BaseObjects.Library
{
    /// <summary>
    /// A power supply catalog entry. Its product model is parsed from the name and is None when
    /// the name matches no ProductModel member.
    /// </summary>
    public class CommonPowerSupplyInfo : LibraryDevice
    {
        public CommonPowerSupplyInfo
            (string name, string deviceIdentificationId, LocalizedString description, IList<Int32> hardwareCategories,
                IList<HardwareInterface> interfaces, Int32 numberOfSlots, Int32 currentConsumption,
                Guid family, IDictionary<string, Language> languages)
        {
            Name = name;
            DeviceIdentificationId = deviceIdentificationId;
            Description = description;
            ProductModel = Enum.TryParse<ProductModel>(name, out var deviceType)
                ? deviceType
                : ProductModel.None;
            HardwareCategories = hardwareCategories;
            Interfaces = interfaces;
            NumberOfSlots = numberOfSlots;
            CurrentConsumption = currentConsumption;
            Family = family;
            Languages = languages;
        }

        /// <summary>
        /// Interpolates the LocalizedString object itself, not its text.
        /// </summary>
        public override string ToString() => $"{Name}: {Description}";
    }
}
