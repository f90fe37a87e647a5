using System;
using System.Linq;
using Architect.ArchitectureLevels.DeviceComponents;
using Architect.Enums;
using Architect.IECLanguageManager;
using Architect.MemoryAllocation;
using Architect.ZENRIMEX;
using Xunit;
using Resources = Architect.Properties.Resources;
using Texts = Architect.Properties.ZENRIMEX;

namespace Cyrenia.Tests
{
    /// <summary>
    /// Cyrenia (006): the controller's code generation and the controller project's integration, as
    /// far as they run under Mono. The generation (CodeBuilder.GenerateGvlsAndPous) takes a
    /// controller, and the integration files and the tool's run (NextoDeviceProject.CreateProject,
    /// ValidateProject, DeleteIntegrationFiles, NextoProjectGenerator) sit in the active project's
    /// folder and find the tool through the application: all of them go through
    /// ArchitectApplication.Instance, whose splash-screen field is a WPF Window, so they cannot run
    /// here. What the generation is built from runs: each channel's ZENRIMEX variables, bypass
    /// included, as the tables show them, the global variables with their names and comments, and
    /// the details of the tool's exit codes.
    /// </summary>
    public class CodeGenerationTests
    {
        [Fact]
        public void TheInputTablesShowEachChannelsBypassAtItsAddressesAndNoOverrideWhileOverridesAreOff()
        {
            var memory = new IECMemory { EnableMaintenanceOperationOverrides = false };
            var digital = new IOChannel(IOChannelType.DigitalInput, 1);
            digital.Tag.Description = "PUMP RUNNING";
            var analog = new IOChannelAnalog(IOChannelType.AnalogInput, 2);
            foreach (var channel in new[] { digital, analog })
            {
                // As PlcModule.UpdateChannels and Controller.FillVariablesAdresses do.
                channel.UpdateZENRIMEXStructure("R05", "M03", true, true, memory.EnableMaintenanceOperationOverrides, memory.AnalogInputsChannelAlarmType);
                channel.ZENRIMEXStructure.AllocateVariables(ZENRIMEXStructure.IECVariablesStartAddresses(memory), ZENRIMEXStructure.ModbusVariablesStartAddresses(memory));
            }

            var digitalRow = new Architect.TableSources.DigitalInputs.Item { IOChannel = digital };
            var analogRow = new Architect.TableSources.AnalogInputs.Item { IOChannel = analog };

            Assert.Equal(FirstAddress(memory, IECMemoryAllocationType.DigitalInputsEPB), digitalRow.EPBVariable);
            Assert.Equal(FirstAddress(memory, IECMemoryAllocationType.DigitalInputsBYP), digitalRow.BYPVariable);
            Assert.Equal(FirstModbusAddress(memory, IECMemoryAllocationType.DigitalInputsBYP), digitalRow.BYPModbus);
            Assert.Equal(FirstAddress(memory, IECMemoryAllocationType.AnalogInputsChannelAlarmsEPB), analogRow.EPBVariable);
            Assert.Equal(FirstAddress(memory, IECMemoryAllocationType.AnalogInputsChannelAlarmsBYP), analogRow.BYPVariable);

            // Declared in the channels' global list with their own comments; the analog input's
            // alarm variables carry the alarm type.
            Assert.Equal("    RES_R05_M03_C01_BYP AT " + digitalRow.BYPVariable + " : BOOL; // DI.BYP: PUMP RUNNING",
                digital.ZENRIMEXStructure.Variables[IECMemoryAllocationType.DigitalInputsBYP].VariableDeclaration);
            Assert.Equal("    RES_R05_M03_C02_ALM_EPB AT " + analogRow.EPBVariable + " : BOOL; // AI.ALM_EPB: " + Texts.TagDescription_NoDescription,
                analog.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsChannelAlarmsEPB].VariableDeclaration);

            Assert.Null(digitalRow.BYMVariable);
            Assert.Null(digitalRow.TBOModbus);
            Assert.Null(digitalRow.OperationalBypassMaximumTime);
            Assert.Null(analogRow.OMVVariable);
            Assert.Null(analogRow.OperationalBypassMaximumTime);
        }

        [Fact]
        public void TheInputsGlobalsAreNamedAfterTheAlarmTypeAndDeclaredWithTheirComments()
        {
            var analog = Inputs.GetDefaultGlobalVariables(IOChannelType.AnalogInput, true, false, 16, AnalogInputsChannelAlarmType.Regulatory);
            Assert.Equal(new[]
            {
                "    AuxSealingZENRIMEX_AI_ALR : ARRAY[0..1] OF BYTE;",
                "    AuxCalibr_AI_ALR : ARRAY[0..1] OF BYTE;",
                "    Hysteresis_AI : ARRAY[0..15] OF INT;",
                "    LimMinALR_AI : ARRAY[0..15] OF INT;",
                "    LimMaxALR_AI : ARRAY[0..15] OF INT;",
            }, analog.Select(variable => variable.VariableDeclaration));

            var digital = Inputs.GetDefaultGlobalVariables(IOChannelType.DigitalInput, true, false, 8, AnalogInputsChannelAlarmType.Simplified).Single();
            Assert.Equal("    AuxSealingZENRIMEX_DI : ARRAY[0..0] OF BYTE; (* " + Texts.DIVariableComment_AuxSealing + " *)", digital.VariableDeclaration);

            // A remote's name becomes part of an identifier.
            Assert.Equal("Timer_Fail_Remote_1", VirtualInputs.GetGlobalProfibusTimersVariables("Remote 1", false).Single().Name);
        }

        [Fact]
        public void TheToolsExitCodesGiveTheirDetailsAndOtherCodesNone()
        {
            var project = new NextoDeviceProject("PLC1", Guid.NewGuid());

            Assert.Equal(Resources.CreateOrUpdateProject_DetailGenericError, project.GetErrorDetails((int)NextoDeviceProjectErrorCode.GenericError));
            Assert.Equal("MasterTool IEC XE, Half Cluster Redundancy or Profile is incongruous for the license of this project.",
                project.GetErrorDetails((int)NextoDeviceProjectErrorCode.InvalidCpuForLicense));
            Assert.Equal(Resources.CreateOrUpdateProject_DetailInvalidHalfClusterForLicense, project.GetErrorDetails((int)NextoDeviceProjectErrorCode.InvalidHalfClusterForLicense));
            Assert.Null(project.GetErrorDetails(0));
            Assert.Null(project.GetErrorDetails(42));
        }

        private static string FirstAddress(IECMemory memory, IECMemoryAllocationType allocationType)
        {
            var allocation = memory.GetAllocation(IECMemorySectionType.Q, IECMemoryAllocationType.MemoryQRedundant, allocationType);
            return new IECAddress(IECMemorySectionType.Q, allocation.StartAddress, 0).ToString(IECDataType.BOOL);
        }

        private static string FirstModbusAddress(IECMemory memory, IECMemoryAllocationType allocationType)
        {
            return ZENRIMEXStructure.ModbusVariablesStartAddresses(memory)[allocationType].ToString();
        }
    }
}
