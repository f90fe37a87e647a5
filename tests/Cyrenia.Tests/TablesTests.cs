using System.Collections.Generic;
using Architect.Enums;
using Architect.MemoryAllocation;
using Architect.TableSources.GenAlloc;
using Xunit;

namespace Cyrenia.Tests
{
    /// <summary>
    /// Cyrenia (006): the rows of the generic allocation table over a controller's memory. The
    /// other tables cannot run under Mono: the tabs hold a WPF CollectionViewSource and read the
    /// selected controller through ArchitectApplication.Instance (a WPF splash-screen field), the
    /// model's modules and connections hold WPF types, log entries a WPF MessageBoxImage, and the
    /// DTM catalogue and tag table go through 005's WPF-bound topology. The controller itself
    /// cannot be built here either; the rows of these areas do not read it on a resize.
    /// </summary>
    public class TablesTests
    {
        [Fact]
        public void EditingTheQuantityOfAnAllocationResizesItAndIsRefusedPastTheSection()
        {
            var memory = new IECMemory();
            var outputs = memory.GetAllocation(IECMemorySectionType.Q, IECMemoryAllocationType.MemoryQRedundant, IECMemoryAllocationType.ProfibusNetworksDigitalAndAnalogOutputs);
            // The rows as the tab builds them: the area, the free rest of %Q redundant, and the persistent %Q.
            var row = new IECAllocationItem(null) { AllocationObject = outputs };
            var available = new IECAllocationAvailableItem(memory.GetAllocation(IECMemorySectionType.Q, IECMemoryAllocationType.MemoryQRedundant));
            var persistent = new PersistencyItem(memory);
            var changed = new List<string>();
            row.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            available.PropertyChanged += (sender, e) => changed.Add("available " + e.PropertyName);
            Assert.Equal("%QB00000 ... %QB04095", row.IECAddreesRange);
            int freeBytes = available.Size.Value;
            string persistentRange = persistent.IECAddreesRange;

            row.Size = 300;
            Assert.Equal(300, outputs.Size);
            Assert.Equal("%QB00000 ... %QB00299", row.IECAddreesRange);
            Assert.Contains(nameof(row.IECAddreesRange), changed);
            // What follows moves down, and the free room at the end of the area grows.
            Assert.NotEqual(persistentRange, persistent.IECAddreesRange);
            Assert.Equal(freeBytes + 4096 - 300, available.Size);
            Assert.Contains("available Size", changed);

            // %Q holds 32768 bytes.
            row.Size = IECMemory.OutputsSize + 1;
            Assert.Equal(300, row.Size);
            Assert.Equal("%QB00000 ... %QB00299", row.IECAddreesRange);

            // A negative or cleared quantity is ignored.
            row.Size = -1;
            row.Size = null;
            Assert.Equal(300, outputs.Size);
        }

        [Fact]
        public void AvailableRowsFollowTheirAreaWhenItMoves()
        {
            var memory = new IECMemory();
            var available = new IECAllocationAvailableItem(memory.GetAllocation(IECMemorySectionType.I, IECMemoryAllocationType.MemoryIConvertibleToRedundant));
            var coils = (IECMemoryAllocationModbus)memory.GetAllocation(IECMemorySectionType.Q, IECMemoryAllocationType.SupervisoryModbusServerCoilsRedundant);
            var coilsAvailable = new ModbusAllocationAvailableItem(coils);
            var changed = new List<string>();
            available.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            coilsAvailable.PropertyChanged += (sender, e) => changed.Add("coils " + e.PropertyName);

            memory.GetAllocation(IECMemorySectionType.I, IECMemoryAllocationType.MemoryIRedundant).Size = 10000;
            Assert.Contains(nameof(available.IECAddreesRange), changed);
            Assert.Equal("%IB10000 ... %IB18191", available.IECAddreesRange);

            int coilsSize = coilsAvailable.Size.Value;
            coils.ModbusMappingsAllocation.MinimumAddress = coils.ModbusMappingsAllocation.StartAddress + 100;
            Assert.Contains("coils " + nameof(coilsAvailable.ModbusAddressRange), changed);
            Assert.Equal(coilsSize, coilsAvailable.Size);
        }
    }
}
