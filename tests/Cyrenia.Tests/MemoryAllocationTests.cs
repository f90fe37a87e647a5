/*
 * Checks the IEC memory map a controller uses, built from the default IECMemory layout alone. Each
 * test makes its own IECMemory, so no state is shared between tests. The tests look up areas with
 * GetAllocation and check that nested allocations keep order and bounds. They place channel
 * variables through ZENRIMEXStructure, resize areas to see what moves and what is refused, format
 * Modbus mapping addresses, and round-trip a memory through ProjectFileTests.Reopened.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Architect.BaseObjects;
using Architect.Enums;
using Architect.IECLanguageManager;
using Architect.MemoryAllocation;
using Architect.ZENRIMEX;
using Xunit;

namespace Cyrenia.Tests
{
    /// <summary>
    /// Cyrenia (006): a controller's IEC memory map, without the controller (its model needs the
    /// application, which cannot run under Mono).
    /// </summary>
    public class MemoryAllocationTests
    {
        [Fact]
        public void TheDefaultLayoutHoldsTheAreasOfTheChannelVariablesWithoutOverlap()
        {
            var memory = new IECMemory();

            // The areas the channel variables are allocated in, as Controller.FillVariablesAdresses asks for them.
            var iecStarts = ZENRIMEXStructure.IECVariablesStartAddresses(memory);
            var modbusStarts = ZENRIMEXStructure.ModbusVariablesStartAddresses(memory);
            // The IEC and Modbus start tables must name the same areas, because each channel
            // variable is given both an IEC address and a Modbus address from its area.
            Assert.Equal(iecStarts.Keys, modbusStarts.Keys);
            Assert.Contains(IECMemoryAllocationType.DigitalInputsTBO, iecStarts.Keys);
            Assert.All(iecStarts.Values, address => Assert.Equal(IECMemorySectionType.Q, address.MemorySection));
            // GetAllocation takes a section and then a path of nested allocation types; a path
            // that does not exist in that section, as in the third lookup, gives null rather than
            // throwing.
            Assert.NotNull(memory.GetAllocation(IECMemorySectionType.I, IECMemoryAllocationType.MemoryIRedundant, IECMemoryAllocationType.ProfibusNetworksDigitalAndAnalogInputs));
            Assert.NotNull(memory.GetAllocation(IECMemorySectionType.Q, IECMemoryAllocationType.MemoryQDiagnosticsRedundant, IECMemoryAllocationType.ProfibusNetworksSlaveAndModulesDiagnostics));
            Assert.Null(memory.GetAllocation(IECMemorySectionType.I, IECMemoryAllocationType.MemoryQRedundant, IECMemoryAllocationType.DigitalInputsEPT));

            // Walks every section and every allocation below it, so each level of nesting is
            // checked once as a parent.
            foreach (var parent in memory.Sections.Concat(memory.Sections.SelectMany(section => section.Descendants())))
            {
                // Children must appear in ascending, non-overlapping order and end inside the
                // parent's range.
                AssertInOrderInside(parent.StartAddress, parent.EndAddress, parent.Allocations.Select(a => (a.StartAddress, a.EndAddress)));
                if (parent is IECMemoryAllocationModbus modbus && modbus.ModbusMappingsAllocation is ModbusMappings mappings)
                {
                    // A Modbus area with a mapping list holds one mapping per child allocation, in
                    // the same order and also without overlap.
                    Assert.Equal(parent.Allocations.Count, mappings.MappingsAllocations.Count);
                    AssertInOrderInside(mappings.StartAddress, mappings.EndAddress, mappings.MappingsAllocations.Select(m => (m.StartAddress, m.EndAddress)));
                }
            }

            // The generic allocation table: the area rows first, and the persistent %Q from the redundant coils to the input registers.
            Assert.Equal(IECMemoryAllocationGroupType.IQMRedundancy, memory.MainMemoryGrouping.Groups.First().GroupType);
            var redundant = memory.GetAllocation(IECMemorySectionType.Q, IECMemoryAllocationType.MemoryQRedundant);
            // SkipWhile keeps everything from the redundant coils to the end of %Q redundant, so
            // this list is the persistent tail the table shows.
            var persistent = redundant.Allocations.SkipWhile(a => a.AllocationType != IECMemoryAllocationType.SupervisoryModbusServerCoilsRedundant).ToList();
            Assert.Equal(IECMemoryAllocationType.SupervisoryModbusServerInputRegistersRedundant, persistent.Last().AllocationType);
            Assert.All(persistent, area => Assert.IsType<IECMemoryAllocationModbus>(area));
        }

        [Fact]
        public void ChannelVariablesTakeTheAddressesOfTheirAreasInOrder()
        {
            var memory = new IECMemory();
            var iecStarts = ZENRIMEXStructure.IECVariablesStartAddresses(memory);
            var modbusStarts = ZENRIMEXStructure.ModbusVariablesStartAddresses(memory);
            var ept = memory.GetAllocation(IECMemorySectionType.Q, IECMemoryAllocationType.MemoryQRedundant, IECMemoryAllocationType.DigitalInputsEPT);
            var tbo = (IECMemoryAllocationModbus)memory.GetAllocation(IECMemorySectionType.Q, IECMemoryAllocationType.MemoryQRedundant, IECMemoryAllocationType.DigitalInputsTBO);

            // The two start tables are passed to all nine structures. The expected addresses show
            // the ninth channel placed after the first eight, so the tables carry the next free
            // address from one AllocateVariables call to the next.
            var channels = Enumerable.Range(1, 9).Select(channel =>
            {
                var tag = new TagBuilder { Root = "DI" + channel };
                var structure = new ZENRIMEXStructure();
                structure.UpdateVariables(new List<IECVariable>
                {
                    new IECVariable(tag, IECMemorySectionType.Q, IECDataType.BOOL, IECMemoryAllocationType.DigitalInputsEPT, string.Empty),
                    new IECVariable(tag, IECMemorySectionType.Q, IECDataType.UINT, IECMemoryAllocationType.DigitalInputsTBO, string.Empty),
                });
                structure.AllocateVariables(iecStarts, modbusStarts);
                return structure.Variables;
            }).ToList();

            // Bits one after the other from the area's first byte, words two bytes apart; one Modbus address each.
            Assert.Equal(new IECAddress(IECMemorySectionType.Q, ept.StartAddress, 0), channels[0][IECMemoryAllocationType.DigitalInputsEPT].Address);
            // Channel 8 (index 7) is bit 7 of the first byte. Channel 9 (index 8) wraps to bit 0
            // of the next byte.
            Assert.Equal(new IECAddress(IECMemorySectionType.Q, ept.StartAddress, 7), channels[7][IECMemoryAllocationType.DigitalInputsEPT].Address);
            Assert.Equal(new IECAddress(IECMemorySectionType.Q, ept.StartAddress + 1, 0), channels[8][IECMemoryAllocationType.DigitalInputsEPT].Address);
            // A UINT takes two bytes, so the ninth TBO word starts 8 × 2 = 16 bytes into its area.
            Assert.Equal(new IECAddress(IECMemorySectionType.Q, tbo.StartAddress + 16, 0), channels[8][IECMemoryAllocationType.DigitalInputsTBO].Address);
            // Modbus addresses count one per variable, so the ninth is 8 past the mapping's start.
            Assert.Equal(tbo.ModbusMappingsAllocation.StartAddress + 8, channels[8][IECMemoryAllocationType.DigitalInputsTBO].ModbusAddress);
            // The formatted address is the section letter with X, the byte padded to five digits,
            // then a dot and the bit.
            Assert.Equal("%QX" + ept.StartAddress.ToString("00000") + ".7", channels[7][IECMemoryAllocationType.DigitalInputsEPT].FormattedAddress);

            // A LINT takes eight bytes, so the next variable of its area follows them.
            var counters = new Dictionary<IECMemoryAllocationType, IECAddress> { [IECMemoryAllocationType.DigitalInputsTBO] = new IECAddress(IECMemorySectionType.Q, 0, 0) };
            var longs = Enumerable.Range(0, 2).Select(i => new IECVariable(new TagBuilder { Root = "L" + i }, IECMemorySectionType.Q, IECDataType.LINT, IECMemoryAllocationType.DigitalInputsTBO, string.Empty)).ToList();
            longs.ForEach(variable => variable.AllocateAddresses(counters));
            Assert.Equal(new IECAddress(IECMemorySectionType.Q, 8, 0), longs[1].Address);
        }

        [Fact]
        public void ResizingAnAllocationMovesWhatFollowsAndIsRefusedPastItsSectionOrParent()
        {
            var memory = new IECMemory();
            var outputs = memory.GetAllocation(IECMemorySectionType.Q, IECMemoryAllocationType.MemoryQRedundant, IECMemoryAllocationType.ProfibusNetworksDigitalAndAnalogOutputs);
            var coils = (IECMemoryAllocationModbus)memory.GetAllocation(IECMemorySectionType.Q, IECMemoryAllocationType.SupervisoryModbusServerCoilsRedundant);
            var esp = (IECMemoryAllocationModbus)coils.GetAllocation(IECMemoryAllocationType.DigitalInputsESP);
            var espStart = esp.StartAddress;
            var changed = new List<string>();
            esp.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            // ESP lies after the Profibus outputs in %Q, so growing the outputs by 100 bytes
            // shifts ESP's start by the same 100.
            outputs.Size += 100;
            Assert.Equal(espStart + 100, esp.StartAddress);
            Assert.Contains(nameof(IECMemoryAllocation.StartAddress), changed);
            // The Modbus addresses stay: only the IEC addresses moved.
            Assert.DoesNotContain(nameof(IECMemoryAllocationModbus.ModbusMappingsAllocation), changed);

            // Past its parent, %Q redundant, and past the %Q section: refused.
            outputs.Size = 20000;
            var neverRedundant = memory.GetAllocation(IECMemorySectionType.Q, IECMemoryAllocationType.MemoryQNeverRedundant);
            var neverRedundantSize = neverRedundant.Size;
            // Placing the never redundant area 100 bytes before the end of %Q and then growing it
            // by 8192 bytes would run past the section. Both changes are undone: the minimum
            // address goes back to null and the size to its old value.
            neverRedundant.MinimumAddress = IECMemory.OutputsSize - 100;
            neverRedundant.Size = neverRedundantSize + 8192;
            Assert.Equal(4196, outputs.Size);
            Assert.Null(neverRedundant.MinimumAddress);
            Assert.Equal(neverRedundantSize, neverRedundant.Size);
            // A refused resize moves nothing, so ESP keeps the start it had after the accepted
            // +100 step.
            Assert.Equal(espStart + 100, esp.StartAddress);

            // The bit areas of a group follow one another's size; a register area keeps its own.
            var bym = coils.GetAllocation(IECMemoryAllocationType.DigitalInputsBYM);
            var tbo = memory.GetAllocation(IECMemorySectionType.Q, IECMemoryAllocationType.DigitalInputsTBO);
            var tboSize = tbo.Size;
            var coilsAvailable = coils.AvailableBytes;
            // ESP and BYM are bit areas of one group, so BYM takes the new size of 20. TBO holds
            // registers and keeps its size.
            esp.Size = 20;
            Assert.Equal(20, bym.Size);
            Assert.Equal(tboSize, tbo.Size);
            // The free space of the coils area drops by 6 × 4 bytes: six bit areas, each grown by
            // four bytes.
            Assert.Equal(coilsAvailable - 6 * 4, coils.AvailableBytes);
        }

        [Fact]
        public void ModbusMappingAddressesAreFormattedAsTheTableShowsThem()
        {
            var memory = new IECMemory();
            var coils = (IECMemoryAllocationModbus)memory.GetAllocation(IECMemorySectionType.Q, IECMemoryAllocationType.SupervisoryModbusServerCoilsRedundant);
            var esp = ((IECMemoryAllocationModbus)coils.GetAllocation(IECMemoryAllocationType.DigitalInputsESP)).ModbusMappingsAllocation;
            var espPosition = coils.Allocations.IndexOf(esp.Allocation);
            Assert.Equal(ModbusDataType.Coil, esp.ModbusDataType);
            // A coil is one bit, so a coil mapping covers eight addresses per byte of its
            // allocation.
            Assert.Equal(esp.Allocation.Size * 8, esp.Quantity);
            // Sibling mappings are laid end to end from the parent mapping's start, each taking
            // Quantity addresses.
            Assert.Equal(coils.ModbusMappingsAllocation.StartAddress + espPosition * esp.Quantity, esp.StartAddress);

            // Raising the parent mapping's minimum address to 1001 moves every child mapping with
            // it.
            coils.ModbusMappingsAllocation.MinimumAddress = 1001;
            Assert.Equal(1001 + espPosition * esp.Quantity, esp.StartAddress);
            // The range ends at 1128, so ESP is first in the coils area (espPosition 0) and covers
            // 128 coils, which is 16 bytes. Each end is written as CL plus a five-digit number.
            Assert.Equal("CL01001 ... CL01128", ModbusMappingsAllocation.FormatAddressRange(esp.StartAddress, esp.EndAddress, esp.ModbusDataType));
            Assert.Equal("HR00012", ModbusMappingsAllocation.FormatAddress(12, ModbusDataType.HoldingRegister));

            // The never redundant coils follow the redundant ones in the coil addresses.
            var neverRedundantCoils = (IECMemoryAllocationModbus)memory.GetAllocation(IECMemorySectionType.Q, IECMemoryAllocationType.SupervisoryModbusServerCoilsNeverRedundant);
            // The never redundant coil mappings begin at the address just after the last redundant
            // coil.
            Assert.Equal(coils.ModbusMappingsAllocation.EndAddress + 1, neverRedundantCoils.ModbusMappingsAllocation.StartAddress);
        }

        [Fact]
        public void AMemorySavedAndReopenedKeepsItsLayoutAndItsGroups()
        {
            var saved = new IECMemory();
            // Changes are made before saving, so the round trip is checked on a layout and an
            // address that differ from the defaults.
            saved.GetAllocation(IECMemorySectionType.Q, IECMemoryAllocationType.DigitalInputsEPT).Size = 32;
            saved.OperationOverrideSwitchAddress = new IECAddress(IECMemorySectionType.I, 12, 5);

            IECMemory opened = ProjectFileTests.Reopened(saved);

            var allocations = saved.Sections.SelectMany(section => section.Descendants()).ToList();
            var reopened = opened.Sections.SelectMany(section => section.Descendants()).ToList();
            // The reopened layout is compared field by field, in tree order, including each
            // allocation's concrete type. The Modbus subclass must therefore survive the round
            // trip.
            Assert.Equal(allocations.Select(a => (a.Id, a.AllocationType, a.StartAddress, a.Size, a.GetType())),
                reopened.Select(a => (a.Id, a.AllocationType, a.StartAddress, a.Size, a.GetType())));
            Assert.Equal(new IECAddress(IECMemorySectionType.I, 12, 5), opened.OperationOverrideSwitchAddress);

            // The groups hold the reopened allocations again, and their size rule works on them.
            var group = opened.ModbusGrouping.Groups.First(g => g.GroupType == IECMemoryAllocationGroupType.DigitalInputs);
            // After reopening, the groups must hold allocations found in the reopened tree, so a
            // group rule changes the live layout.
            Assert.All(group.Allocations, allocation => Assert.Contains(allocation, reopened));
            group.Allocations.First(a => a.AllocationType == IECMemoryAllocationType.DigitalInputsESP).Size = 8;
            // Setting ESP to 8 through the group resizes EPT, another bit area of the same group,
            // in the reopened memory.
            Assert.Equal(8, opened.GetAllocation(IECMemorySectionType.Q, IECMemoryAllocationType.DigitalInputsEPT).Size);
            var coils = (IECMemoryAllocationModbus)opened.GetAllocation(IECMemorySectionType.Q, IECMemoryAllocationType.SupervisoryModbusServerCoilsRedundant);
            // The reopened coils area's mapping list must hold its children's own mappings, in the
            // children's order.
            Assert.Equal(coils.Allocations.Select(a => ((IECMemoryAllocationModbus)a).ModbusMappingsAllocation),
                ((ModbusMappings)coils.ModbusMappingsAllocation).MappingsAllocations);
        }

        /// <summary>
        /// Fails if a part starts before the previous part's end + 1, or before start for the first
        /// part, or ends after end. An empty sequence passes.
        /// </summary>
        private static void AssertInOrderInside(int start, int end, IEnumerable<(int Start, int End)> parts)
        {
            var next = start;
            foreach (var part in parts)
            {
                Assert.True(part.Start >= next && part.End <= end, $"{part.Start}..{part.End} is not after {next} and inside {start}..{end}");
                next = part.End + 1;
            }
        }
    }
}
