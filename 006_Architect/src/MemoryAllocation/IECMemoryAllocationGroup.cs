using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;

using Architect.Enums;
using Architect.IECLanguageManager;
using Architect.FrameworkExtensions;

namespace Architect.MemoryAllocation
{
    /// <summary>
    /// Allocations in one group either share one size (size-controlled) or keep their own
    /// (size-independent). Only the id lists are serialized, so SetReferences must rebuild the
    /// allocation lists after loading.
    /// </summary>
    [DataContract]
    public class IECMemoryAllocationGroup
    {
        private List<IECMemoryAllocation> sizeIndependentAllocations = null;

        private List<IECMemoryAllocation> sizeControlledAllocations = null;

        /// <summary>
        /// Returns a new list with the controlled allocations first, so adding to or removing from
        /// it leaves the group unchanged.
        /// </summary>
        public List<IECMemoryAllocation> Allocations {
            get
            {
                var allocations = new List<IECMemoryAllocation>();

                allocations.AddRange(SizeControlledAllocations);
                allocations.AddRange(SizeIndependentAllocations);

                return new List<IECMemoryAllocation>(allocations);
            }
        }
        /// <summary>
        /// Created on first access because DataContract deserialization runs no constructors or
        /// field initializers.
        /// </summary>
        public List<IECMemoryAllocation> SizeIndependentAllocations
        {
            get
            {
                if (sizeIndependentAllocations == null) sizeIndependentAllocations = new List<IECMemoryAllocation>();
                return sizeIndependentAllocations;
            }
        }
        public List<IECMemoryAllocation> SizeControlledAllocations
        {
            get
            {
                if (sizeControlledAllocations == null) sizeControlledAllocations = new List<IECMemoryAllocation>();
                return sizeControlledAllocations;
            }
        }

        [DataMember]
        public IECMemoryAllocationGroupType GroupType { get; set; }
        public string Name { get { return GroupType.Description(); } }

        #region Serialization

        /// <summary>
        /// These lists mirror the allocation lists entry for entry and are the only record of
        /// membership that survives serialization.
        /// </summary>
        private List<long> sizeIndependentAllocationsIds = null;
        private List<long> sizeControlledAllocationsIds = null;

        [DataMember]
        private List<long> SizeIndependentAllocationsIds
        {
            get
            {
                if (sizeIndependentAllocationsIds == null) sizeIndependentAllocationsIds = new List<long>();
                return sizeIndependentAllocationsIds;
            }
            set { sizeIndependentAllocationsIds = value; }
        }
        [DataMember]
        private List<long> SizeControlledAllocationsIds
        {
            get
            {
                if (sizeControlledAllocationsIds == null) sizeControlledAllocationsIds = new List<long>();
                return sizeControlledAllocationsIds;
            }
            set { sizeControlledAllocationsIds = value; }
        }

        #endregion

        public IECMemoryAllocationGroup(IECMemoryAllocationGroupType groupType)
        {
            GroupType = groupType;
        }

        /// <summary>
        /// No duplicate check is made: adding the same allocation twice lists its id twice and,
        /// when controlled, subscribes the handler twice.
        /// </summary>
        public void Add(IECMemoryAllocation allocation, bool sizeControlled = false)
        {
            if (sizeControlled)
            {
                
                SizeControlledAllocations.Add(allocation);
                SizeControlledAllocationsIds.Add(allocation.Id);
                allocation.PropertyChanged += Allocation_PropertyChanged;
            }
            else
            {
                
                SizeIndependentAllocations.Add(allocation);
                SizeIndependentAllocationsIds.Add(allocation.Id);
            }
        }
        public void Add(List<IECMemoryAllocation> allocations, bool sizeControlled = false)
        {
            foreach (var allocation in allocations)
            {
                Add(allocation, sizeControlled);
            }
        }

        /// <summary>
        /// Does nothing when the allocation is not in the list it would leave. Joining the
        /// controlled set does not resize the allocation; it takes the group size at the next Size
        /// change.
        /// </summary>
        public void ControlAllocationSize(IECMemoryAllocation allocation, bool sizeControl)
        {
            if (sizeControl)
            {
                if (SizeIndependentAllocations.Contains(allocation))
                {
                    SizeIndependentAllocations.Remove(allocation);
                    SizeIndependentAllocationsIds.Remove(allocation.Id);
                    Add(allocation, true);
                }
            }
            else
            {
                if (SizeControlledAllocations.Contains(allocation))
                {
                    // Unsubscribe first so later size changes of this allocation stop spreading to
                    // the group.
                    allocation.PropertyChanged -= Allocation_PropertyChanged;
                    SizeControlledAllocations.Remove(allocation);
                    SizeControlledAllocationsIds.Remove(allocation.Id);
                    Add(allocation);
                }
            }
        }

        /// <summary>
        /// Handlers are detached while sizes are set, because each Size assignment raises
        /// PropertyChanged and would call back into this method again. For example, one allocation
        /// changing to 16 sets every controlled allocation to 16, including the sender.
        /// </summary>
        public void SetControlledAllocationsSize(int size)
        {
            DetachAllocationsPropertyChangedNotification();

            foreach (var allocation in SizeControlledAllocations)
            {
                allocation.Size = size;
            }

            AttachAllocationsPropertyChangedNotifications();
        }

        public IECMemoryAllocation CreateAllocation(IECMemoryAllocation parentAllocation, IECMemoryAllocationType allocationType, int size, IECDataType dataType)
        {
            IECMemoryAllocation allocation = new IECMemoryAllocation();
            parentAllocation.Add(allocation);
            allocation.AllocationType = allocationType;
            allocation.Size = size;
            allocation.DataType = dataType;
            
            // New allocations join as size-independent.
            Add(allocation);
            return allocation;
        }
        public IECMemoryAllocationModbus CreateAllocationModbusMappings(IECMemoryAllocation parentAllocation, IECMemoryAllocationType allocationType, int size, IECDataType dataType, ModbusMappings modbusMappings)
        {
            var modbusAllocation = new IECMemoryAllocationModbus();
            modbusAllocation.ModbusMappingsAllocation = modbusMappings;
            parentAllocation.Add(modbusAllocation);
            modbusAllocation.AllocationType = allocationType;
            modbusAllocation.Size = size;
            modbusAllocation.DataType = dataType;
            
            Add(modbusAllocation);
            return modbusAllocation;
        }
        public IECMemoryAllocation CreateSupervisorySubAllocation(IECMemoryAllocationModbus parentAllocationModbus, IECMemoryAllocationType allocationType, IECDataType? dataType = null)
        {
            // The parent's mappings must be a ModbusMappings; otherwise the cast yields null and
            // the next Add throws.
            var parentModbusMappings = parentAllocationModbus.ModbusMappingsAllocation as ModbusMappings;

            // Build allocation
            
            // Unique modbus mappings allocation.
            var supervisoryMappings = new ModbusMappingsAllocation() { Parent = parentModbusMappings };
            parentModbusMappings.MappingsAllocations.Add(supervisoryMappings);
            
            // Modbus IEC memory allocation.
            var allocationSupervisory = new IECMemoryAllocationModbus() { ModbusMappingsAllocation = supervisoryMappings };
            parentAllocationModbus.Add(allocationSupervisory);
            allocationSupervisory.AllocationType = allocationType;
            // Size is left unset; as a controlled member it follows the group on the next Size
            // change.
            allocationSupervisory.DataType = dataType ?? parentAllocationModbus.DataType;
            
            // Control allocation to be sure all subsets of the same grouping are updated when PropertyChanged events occur.
            Add(allocationSupervisory, true);

            return allocationSupervisory;
        }
        
        public void SetReferences(IECMemory memory)
        {
            // Copies are taken because Add appends to the same id lists that are cleared below.
            var sizeControlledIds = new List<long>(SizeControlledAllocationsIds);
            var sizeIndependentIds = new List<long>(SizeIndependentAllocationsIds);

            // Detaching first keeps old instances from calling into this group and stops handlers
            // being attached twice.
            DetachAllocationsPropertyChangedNotification();

            SizeControlledAllocations.Clear();
            SizeIndependentAllocations.Clear();
            SizeControlledAllocationsIds.Clear();
            SizeIndependentAllocationsIds.Clear();

            foreach (var id in sizeControlledIds)
            {
                var allocation = memory.GetAllocation(id);
                Add(allocation, true);
                allocation.SetReferences(memory);
            }
            foreach (var id in sizeIndependentIds)
            {
                var allocation = memory.GetAllocation(id);
                Add(allocation);
                allocation.SetReferences(memory);
            }
        }

        private void AttachAllocationsPropertyChangedNotifications()
        {
            foreach (var allocation in SizeControlledAllocations)
            {
                allocation.PropertyChanged += Allocation_PropertyChanged;
            }
        }
        /// <summary>
        /// Removing a handler that was never attached does nothing, so this is safe to call at any
        /// time.
        /// </summary>
        private void DetachAllocationsPropertyChangedNotification()
        {
            foreach (var allocation in SizeControlledAllocations)
            {
                allocation.PropertyChanged -= Allocation_PropertyChanged;
            }
        }

        /// <summary>
        /// Only "Size" changes are acted on; the sender's new size is applied to every controlled
        /// allocation.
        /// </summary>
        private void Allocation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Size":
                    SetControlledAllocationsSize((sender as IECMemoryAllocation).Size);
                    break;
            }
        }
    }
}
