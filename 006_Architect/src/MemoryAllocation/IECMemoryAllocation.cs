using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

using Architect.Enums;
using Architect.IECLanguageManager;

namespace Architect.MemoryAllocation
{
    /// <summary>
    /// A block of bytes in one IEC memory section. Its children lie inside it, one after the other
    /// in their order, each at its MinimumAddress when that is further on. The addresses are worked
    /// out by the memory: a change of Size or MinimumAddress moves what follows, and is refused
    /// (the old value stays) when an allocation would then end past its parent or its section.
    /// Parent and Memory are not serialized; SetReferences binds them again after loading.
    /// </summary>
    [DataContract]
    [KnownType(typeof(IECMemoryAllocationModbus))]
    [KnownType(typeof(IECMemorySection))]
    public class IECMemoryAllocation : INotifyPropertyChanged
    {
        [DataMember(Name = "Size")]
        private int size;

        [DataMember(Name = "MinimumAddress")]
        private int? minimumAddress;

        [DataMember(Name = "Allocations")]
        private List<IECMemoryAllocation> allocations;

        // The values last announced through PropertyChanged.
        private int notifiedStartAddress;
        private int notifiedAvailableBytes;
        private int notifiedEndAddress;

        public event PropertyChangedEventHandler PropertyChanged;

        [DataMember]
        public long Id { get; set; }

        [DataMember]
        public IECMemoryAllocationType AllocationType { get; set; }

        [DataMember]
        public IECDataType DataType { get; set; }

        public IECMemoryAllocation Parent { get; private set; }

        public IECMemory Memory { get; private set; }

        public virtual IECMemorySection MemorySection => Parent?.MemorySection;

        public List<IECMemoryAllocation> Allocations
        {
            get
            {
                if (allocations == null) allocations = new List<IECMemoryAllocation>();
                return allocations;
            }
        }

        /// <summary>
        /// Size in bytes.
        /// </summary>
        public int Size
        {
            get { return size; }
            set { SetAndPlace(ref size, value, nameof(Size)); }
        }

        /// <summary>
        /// The byte at or after which the allocation starts; null lets it follow the one before.
        /// </summary>
        public int? MinimumAddress
        {
            get { return minimumAddress; }
            set { SetAndPlace(ref minimumAddress, value, nameof(MinimumAddress)); }
        }

        public int StartAddress { get; private set; }

        public int EndAddress => StartAddress + Size - 1;

        /// <summary>
        /// The bytes left free after the last child.
        /// </summary>
        public int AvailableBytes => Allocations.Count == 0 ? Size : EndAddress - Allocations.Last().EndAddress;

        public void Add(IECMemoryAllocation allocation)
        {
            allocation.Parent = this;
            allocation.Memory = Memory;
            if (Memory != null)
            {
                allocation.Id = Memory.NewAllocationId();
            }

            Allocations.Add(allocation);
            Memory?.UpdateAddresses();
        }

        /// <summary>
        /// The first allocation of the type among the children and their children, or null.
        /// </summary>
        public IECMemoryAllocation GetAllocation(IECMemoryAllocationType allocationType)
        {
            return Descendants().FirstOrDefault(allocation => allocation.AllocationType == allocationType);
        }

        public IEnumerable<IECMemoryAllocation> Descendants()
        {
            return Allocations.SelectMany(allocation => new[] { allocation }.Concat(allocation.Descendants()));
        }

        /// <summary>
        /// Binds this allocation and those inside it to the memory and their parents.
        /// </summary>
        public virtual void SetReferences(IECMemory memory)
        {
            Memory = memory;
            foreach (var allocation in Allocations)
            {
                allocation.Parent = this;
                allocation.SetReferences(memory);
            }
        }

        /// <summary>
        /// Places the allocation at or after the given byte and its children inside it; false when
        /// it or one inside it ends past the limit of its container.
        /// </summary>
        internal bool Place(int nextAddress, int limit, Dictionary<ModbusDataType, int> nextModbusAddresses)
        {
            StartAddress = Math.Max(nextAddress, MinimumAddress ?? nextAddress);
            PlaceMappings(nextModbusAddresses);

            var fits = EndAddress <= limit;
            var childAddress = StartAddress;
            foreach (var allocation in Allocations)
            {
                fits &= allocation.Place(childAddress, EndAddress, nextModbusAddresses);
                childAddress = allocation.EndAddress + 1;
            }

            return fits;
        }

        internal virtual void PlaceMappings(Dictionary<ModbusDataType, int> nextModbusAddresses)
        {
        }

        /// <summary>
        /// Announces the addresses that changed since the last call. AvailableBytes is announced
        /// also when the end moves, as the free range at the end moves with it.
        /// </summary>
        internal virtual void NotifyAddresses()
        {
            if (notifiedStartAddress != StartAddress)
            {
                notifiedStartAddress = StartAddress;
                OnPropertyChanged(nameof(StartAddress));
                OnPropertyChanged(nameof(EndAddress));
            }

            if (notifiedAvailableBytes != AvailableBytes || notifiedEndAddress != EndAddress)
            {
                notifiedAvailableBytes = AvailableBytes;
                notifiedEndAddress = EndAddress;
                OnPropertyChanged(nameof(AvailableBytes));
            }
        }

        /// <summary>
        /// Sets the field and works out the addresses again; puts the old value back when the
        /// memory refuses the new one.
        /// </summary>
        private void SetAndPlace<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;

            var oldValue = field;
            field = value;
            if (Memory == null || Memory.UpdateAddresses())
            {
                OnPropertyChanged(propertyName);
                return;
            }

            field = oldValue;
            Memory.UpdateAddresses();
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
