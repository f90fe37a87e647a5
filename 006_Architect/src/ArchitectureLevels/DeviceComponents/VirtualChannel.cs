using System.Runtime.Serialization;

using Architect.Enums;
using Architect.ZENRIMEX;

namespace Architect.ArchitectureLevels.DeviceComponents
{
    /// <summary>
    /// Class which represents the modifiable variables locally allocated to each module.
    /// </summary>
    [DataContract]
    public class VirtualChannel : ChannelBase
    {
        /// <summary>
        /// Name of the Communication Failure General virtual input.
        /// </summary>
        public const string CommunicationFailureGeneral = "CMFGA";

        /// <summary>
        /// Name of the Absent Module virtual input.
        /// </summary>
        public const string AbsentModule = "AMA";

        /// <summary>
        /// Name of the Channel Failure virtual input prefix.
        /// </summary>
        public const string ChannelFailure = "AC";

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualChannel"/> class.
        /// </summary>
        /// <param name="name">The current module's name.</param>
        /// <param name="channelType">The current virtual channel's type.</param>
        public VirtualChannel(string name, IOChannelType channelType) : base(channelType)
        {
            Name = name;
        }

        /// <summary>
        /// Gets or sets the modules's name.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets the channel failure general alarm identifier.
        /// </summary>
        /// <param name="ioChannelId">The IOChannel identifier.</param>
        /// <returns>The channel failure general alarm identifier.</returns>
        public static string GetChannelFailureAlarmIdentifier(int ioChannelId)
        {
            // For example, channel 7 gives "AC7"; no padding is applied.
            return ChannelFailure + ioChannelId;
        }

        /// <summary>
        /// Updates the ZENRIMEX structure.
        /// </summary>
        /// <param name="remoteIdentification">Allocated tag component, describes the current remote.</param>
        /// <param name="moduleIdentification">Allocated tag component, describes the current module.</param>
        /// <param name="tagLocalizedName">Tag component resource, localized as channel description.</param>
        /// <param name="tagDescription">The tag's variable version description.</param>
        /// <param name="useInputBypass">Value indicating whether input bypass will be used.</param>
        /// <param name="useAlarmSealing">Value indicating whether alarm sealing will be used.</param>
        public void UpdateZENRIMEXStructure(string remoteIdentification, string moduleIdentification,
            string tagLocalizedName, string tagDescription, bool useInputBypass, bool useAlarmSealing)
        {
            // Only Profibus alarm virtual channels get a tag and structure here.
            if (ChannelType != IOChannelType.ProfibusAlarm)
            {
                return;
            }

            // Default tag is name, remote and module joined by the tag separator, with no channel
            // suffix.
            Tag.DefaultTag = string.Join(Tag.Separator, new string[]
            {
                Name,
                remoteIdentification,
                moduleIdentification
            });
            // Prefix, root and suffix come from the localized name and identifiers, so the
            // formatted tag differs from the default one.
            Tag.Prefix = tagLocalizedName;
            Tag.Root = remoteIdentification;
            Tag.Suffix = moduleIdentification;
            Tag.Description = tagDescription;

            if (ZENRIMEXStructure == null)
            {
                ZENRIMEXStructure = new ZENRIMEXStructure();
            }

            // Virtual alarm inputs never use maintenance and operation overrides.
            ZENRIMEXStructure.UpdateVariables(VirtualInputs.GetChannelVariables(ChannelType, Tag,
                useInputBypass, useAlarmSealing, false, null));
        }
    }
}
