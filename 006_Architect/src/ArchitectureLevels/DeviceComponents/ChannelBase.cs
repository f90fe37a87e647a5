using System.Runtime.Serialization;

using Architect.BaseObjects;
using Architect.Enums;
using Architect.ZENRIMEX;

namespace Architect.ArchitectureLevels.DeviceComponents
{
    /// <summary>
    /// Base class for a channel.
    /// </summary>
    [DataContract]
    public class ChannelBase
    {
        /// <summary>
        /// Backing field for Tag, created on first access so Tag never returns null.
        /// </summary>
        private TagBuilder tagBuilder;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelBase"/> class.
        /// </summary>
        /// <param name="channelType">The current channel type.</param>
        public ChannelBase(IOChannelType channelType)
        {
            ChannelType = channelType;
        }

        /// <summary>
        /// Gets the channel type.
        /// </summary>
        [DataMember]
        public IOChannelType ChannelType { get; private set; }

        /// <summary>
        /// Gets or sets the channel system group.
        /// </summary>
        [DataMember]
        public string SystemGroup { get; set; }

        /// <summary>
        /// Gets or sets the channel alarm group.
        /// </summary>
        [DataMember]
        public string AlarmGroup { get; set; }

        /// <summary>
        /// Gets or sets the channel's ZENRIMEX structure.
        /// </summary>
        [DataMember]
        public ZENRIMEXStructure ZENRIMEXStructure { get; set; }

        /// <summary>
        /// Gets or sets the channel's tag builder.
        /// </summary>
        [DataMember]
        public TagBuilder Tag
        {
            get
            {
                // Also covers instances loaded from a project where no tag builder was stored.
                if (tagBuilder == null)
                {
                    tagBuilder = new TagBuilder();
                }

                return tagBuilder;
            }

            set
            {
                tagBuilder = value;
            }
        }
    }
}
