using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;

using Architect.Enums;
using Architect.FrameworkExtensions;

namespace Architect.MemoryAllocation
{
    /// <summary>
    /// The Modbus addresses through which the supervisory Modbus server maps one IEC allocation: a
    /// coil or input status for each bit of it, a register for each two bytes. A mapping with a
    /// Parent lies inside the parent's range after the mappings before it; one without lies after
    /// the earlier ones of its Modbus data type. Either starts at its MinimumAddress when that is
    /// further on.
    /// </summary>
    [DataContract]
    [KnownType(typeof(ModbusMappings))]
    public class ModbusMappingsAllocation
    {
        /// <summary>
        /// The first address of each Modbus data type.
        /// </summary>
        public const int FirstAddress = 1;

        [DataMember(Name = "ModbusDataType")]
        private ModbusDataType modbusDataType;

        [DataMember(Name = "MinimumAddress")]
        private int? minimumAddress;

        private List<ModbusMappingsAllocation> mappingsAllocations;

        public ModbusMappings Parent { get; set; }

        /// <summary>
        /// The mappings inside this one, in their order. Not serialized: SetReferences of the
        /// allocations fills it again.
        /// </summary>
        public List<ModbusMappingsAllocation> MappingsAllocations
        {
            get
            {
                if (mappingsAllocations == null) mappingsAllocations = new List<ModbusMappingsAllocation>();
                return mappingsAllocations;
            }
        }

        /// <summary>
        /// The allocation mapped, set when the mapping is given to it.
        /// </summary>
        public IECMemoryAllocationModbus Allocation { get; internal set; }

        public ModbusDataType ModbusDataType
        {
            get { return Parent != null ? Parent.ModbusDataType : modbusDataType; }
            set { modbusDataType = value; }
        }

        public int? MinimumAddress
        {
            get { return minimumAddress; }
            set
            {
                minimumAddress = value;
                Allocation?.Memory?.UpdateAddresses();
            }
        }

        public int StartAddress { get; private set; }

        public int EndAddress => StartAddress + Quantity - 1;

        public int Quantity
        {
            get
            {
                if (Allocation == null) return 0;
                return ModbusDataType == ModbusDataType.Coil || ModbusDataType == ModbusDataType.InputStatus
                    ? Allocation.Size * 8
                    : Allocation.Size / 2;
            }
        }

        /// <summary>
        /// The data type's code and the address in five digits, for example HR00012.
        /// </summary>
        public static string FormatAddress(int address, ModbusDataType modbusDataType)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}{1:00000}", modbusDataType.Description(), address);
        }

        public static string FormatAddressRange(int startAddress, int endAddress, ModbusDataType modbusDataType)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} ... {1}",
                FormatAddress(startAddress, modbusDataType), FormatAddress(endAddress, modbusDataType));
        }

        internal virtual void Place(Dictionary<ModbusDataType, int> nextAddresses)
        {
            int nextAddress;
            if (Parent != null)
            {
                nextAddress = Parent.NextMappingAddress;
            }
            else if (!nextAddresses.TryGetValue(ModbusDataType, out nextAddress))
            {
                nextAddress = FirstAddress;
            }

            StartAddress = Math.Max(nextAddress, MinimumAddress ?? nextAddress);

            if (Parent != null)
            {
                Parent.NextMappingAddress = EndAddress + 1;
            }
            else
            {
                nextAddresses[ModbusDataType] = EndAddress + 1;
            }
        }
    }
}
