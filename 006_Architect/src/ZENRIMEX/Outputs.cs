using Architect.BaseObjects;
using Architect.Enums;
using Architect.IECLanguageManager;
using System.Collections.Generic;
using static Architect.ZENRIMEX.CodeBuilder;

namespace Architect.ZENRIMEX
{
    /// <summary>
    /// Contains logic for creating automatic code and variables in ST language in the 
    /// channels of ZENRIMEX16. This block's purpose is to control overrides of field instruments.
    /// </summary>
    public static class Outputs
    {
        #region Constants

        #region Digital output variables

        /// <summary>
        /// One bit per output packed in bytes, matching the layout of the sealing tables.
        /// </summary>
        public const string DOPreviousOverrideZeroVariableName = "OV0_Prev_DO";
        public const string DOPreviousOverrideOneVariableName = "OV1_Prev_DO";

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Gets a list of variables related to this block for channel of the specified type.
        /// </summary>
        /// <param name="channelType">Type of channel for which variables will be fetched.</param>
        /// <param name="channelTag">Channel root tag name.</param>
        public static IEnumerable<IECVariable> GetChannelVariables(IOChannelType channelType, TagBuilder channelTag)
        {
            // Initialize based on channel type.

            if (channelType == IOChannelType.DigitalOutput)
            {
                // Four BOOL variables per digital output, each told apart by allocation type: the
                // logic value, override 0, override 1, and the value sent to the field.
                return new List<IECVariable>()
                {
                    // Variable for the digital output.

                    new IECVariable(channelTag, IECMemorySectionType.Q, IECDataType.BOOL, IECMemoryAllocationType.DigitalOutputsSLG,
                        CodeBuilder.GetVariableComment(channelType, channelTag, IECMemoryAllocationType.DigitalOutputsSLG)),

                    // Variable for the digital output with the override 0 status.

                    new IECVariable(channelTag, IECMemorySectionType.Q, IECDataType.BOOL, IECMemoryAllocationType.DigitalOutputsOV0,
                        CodeBuilder.GetVariableComment(channelType, channelTag, IECMemoryAllocationType.DigitalOutputsOV0)),

                    // Variable for the digital output with the override 1 status.

                    new IECVariable(channelTag, IECMemorySectionType.Q, IECDataType.BOOL, IECMemoryAllocationType.DigitalOutputsOV1,
                        CodeBuilder.GetVariableComment(channelType, channelTag, IECMemoryAllocationType.DigitalOutputsOV1)),

                    // Variable for the digital output sent to the field.

                    new IECVariable(channelTag, IECMemorySectionType.Q, IECDataType.BOOL, IECMemoryAllocationType.DigitalOutputsSLO,
                        CodeBuilder.GetVariableComment(channelType, channelTag, IECMemoryAllocationType.DigitalOutputsSLO))
                };
            }
            else if (channelType == IOChannelType.AnalogOutput)
            {
                // An analog output gets one INT variable and no override variables, which matches
                // GetDefaultGlobalVariables, where only digital outputs get previous-override
                // tables.
                return new List<IECVariable>()
                {
                    // Variable for the analog output.

                    new IECVariable(channelTag, IECMemorySectionType.Q, IECDataType.INT, IECMemoryAllocationType.AnalogOutputsSortedCopyOfOutputs,
                        CodeBuilder.GetVariableComment(channelType, channelTag, IECMemoryAllocationType.AnalogOutputsSortedCopyOfOutputs))
                };
            }

            // Any other channel type gets an empty list instead of null.
            return new List<IECVariable>();
        }

        /// <summary>
        /// Gets a list of variables that need to be added to the global variable table to make
        /// these overrides work. The number of channels of the specified type is also specified.
        /// </summary>
        /// <param name="channelType">Type of channel for which variables will be fetched.</param>
        /// <param name="allocatedChannels">Number of allocated channels for this type/block.</param>
        public static IEnumerable<IECVariable> GetDefaultGlobalVariables(IOChannelType channelType, int allocatedChannels)
        {
            // Both tables end at (allocatedChannels + 7) / 8 - 1, so 16 outputs give [0..1]. Counts
            // that are not multiples of 8 get one more byte for their last partial byte.
            var defaultVariables = new List<IECVariable>();

            // Initialize based on channel type.

            if (channelType == IOChannelType.DigitalOutput)
            {
                // Variable to store the override 0 status of digital outputs. 
                // Used to determine if the channel has cahined the override status, to reset the N (number of cycles) variable.

                defaultVariables.Add(new IECVariable(
                    DOPreviousOverrideZeroVariableName, 
                    IECDataType.BYTE, 
                    arrayBegin: 0, 
                    arrayEnd: ((allocatedChannels + 7) / 8) - 1, 
                    comment: string.Empty));

                // Variable to store the override 1 status of digital outputs. 
                // Used to determine if the channel has cahined the override status, to reset the N (number of cycles) variable.

                defaultVariables.Add(new IECVariable(
                    DOPreviousOverrideOneVariableName,
                    IECDataType.BYTE, 
                    arrayBegin: 0, 
                    arrayEnd: ((allocatedChannels + 7) / 8) - 1, 
                    comment: string.Empty));

                // This early return and the final one give the same result; only digital outputs
                // add entries.
                return defaultVariables;
            }

            return defaultVariables;
        }

        #endregion
    }
}
