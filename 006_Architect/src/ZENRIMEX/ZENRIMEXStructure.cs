/*
 * Holds the variables and parameters that make up one ZENRIMEX structure, and works out where its
 * variables go in memory. The two static methods walk the same list of required allocations, which
 * grows when the memory's maintenance operation overrides are on. They look each allocation up
 * under the redundant Q allocation and build maps of IEC start addresses and Modbus start
 * addresses. AllocateVariables then hands both maps to every stored variable. UpdateVariables and
 * UpdateParameters bring the stored sets in line with incoming lists, and they keep the entries
 * that already exist.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Architect.MemoryAllocation;
using Architect.IECLanguageManager;
using Architect.Enums;


namespace Architect.ZENRIMEX
{
    [DataContract]
    public class ZENRIMEXStructure
    {
        /// <summary>
        /// Not marked DataMember, so data-contract serialization leaves this field out and it comes
        /// back null. The getter below then replaces it with an empty dictionary.
        /// </summary>
        Dictionary<IECMemoryAllocationType, IECVariable> variables;
        public Dictionary<IECMemoryAllocationType, IECVariable> Variables
        {
            get
            {
                if (variables == null)
                {
                    variables = new Dictionary<IECMemoryAllocationType, IECVariable>();
                }
                return variables;
            }
        }

        /// <summary>
        /// This is the only member here that data-contract serialization persists. Because the
        /// serializer may leave the field null, the getter creates the dictionary on first use.
        /// </summary>
        [DataMember]
        Dictionary<ParameterType, int?> parameters;
        public Dictionary<ParameterType, int?> Parameters
        {
            get
            {
                if (parameters == null)
                {
                    parameters = new Dictionary<ParameterType, int?>();
                }
                return parameters;
            }
        }

        /// <summary>
        /// Gets the variable of the allocation type, or null when the structure has none, as the
        /// overrides' variables while the overrides are off.
        /// </summary>
        public IECVariable GetVariable(IECMemoryAllocationType allocationType)
        {
            return Variables.TryGetValue(allocationType, out var variable) ? variable : null;
        }

        /// <summary>
        /// Gets the value of the parameter, or null when it is not set or the structure has none.
        /// </summary>
        public int? GetParameter(ParameterType parameterType)
        {
            return Parameters.TryGetValue(parameterType, out var value) ? value : null;
        }

        /// <summary>
        /// The result is keyed by each allocation's own AllocationType and not by the lookup key.
        /// Dictionary.Add throws if two lookups return the same allocation type.
        /// </summary>
        public static Dictionary<IECMemoryAllocationType, IECAddress> IECVariablesStartAddresses(IECMemory memory)
        {
            Dictionary<IECMemoryAllocationType, IECAddress> startAddresses = new Dictionary<IECMemoryAllocationType, IECAddress>();

            foreach (var key in GetRequiredAllocations(memory))
            {
                IECMemoryAllocation alloc = memory.GetAllocation(IECMemorySectionType.Q, IECMemoryAllocationType.MemoryQRedundant, key);
                var startAddress = new IECAddress(alloc.MemorySection.SectionType, alloc.StartAddress);
                startAddresses.Add(alloc.AllocationType, startAddress);
            }

            return startAddresses;
        }

        /// <summary>
        /// Uses the same lookups as IECVariablesStartAddresses, but each value is the start address
        /// of the allocation's Modbus mapping and not its IEC address.
        /// </summary>
        public static Dictionary<IECMemoryAllocationType, int> ModbusVariablesStartAddresses(IECMemory memory)
        {
            Dictionary<IECMemoryAllocationType, int> startAddresses = new Dictionary<IECMemoryAllocationType, int>();

            foreach (var key in GetRequiredAllocations(memory))
            {
                IECMemoryAllocationModbus alloc = memory.GetAllocation(IECMemorySectionType.Q, IECMemoryAllocationType.MemoryQRedundant, key) as IECMemoryAllocationModbus;
                var startAddress = new IECAddress(alloc.MemorySection.SectionType, alloc.StartAddress);
                startAddresses.Add(alloc.AllocationType, alloc.ModbusMappingsAllocation.StartAddress);
            }

            return startAddresses;
        }

        /// <summary>
        /// Expects maps such as those built by the two static methods, so compute those first. Each
        /// variable then gets its addresses from its own allocation type.
        /// </summary>
        public void AllocateVariables(Dictionary<IECMemoryAllocationType, IECAddress> currentIECAddresses, Dictionary<IECMemoryAllocationType, int> currentModbusAddresses)
        {
            foreach (IECVariable v in Variables.Values)
            {
                v.AllocateAddresses(currentIECAddresses, currentModbusAddresses);
            }
        }

        /// <summary>
        /// Makes the stored set match the incoming list by allocation type, and keeps existing
        /// variable objects where it can.
        /// </summary>
        public void UpdateVariables(List<IECVariable> zenrimexVariables)
        {
            // ToList takes a copy of the keys first, because removing from a dictionary while
            // enumerating its Keys throws InvalidOperationException.
            foreach (IECMemoryAllocationType variableKey in Variables.Keys.ToList())
            {
                if (!zenrimexVariables.Exists(variable => variable.MemoryAllocationType == variableKey))
                {
                    Variables.Remove(variableKey);
                }
            }
            foreach (IECVariable variable in zenrimexVariables)
            {
                if (Variables.ContainsKey(variable.MemoryAllocationType))
                {
                    // An existing variable with no TagBuilder adopts the incoming one. Otherwise
                    // only the description and comment are copied, and the existing TagBuilder
                    // object and its other settings stay. For example, an existing tag with
                    // description "A" and an incoming one with "B" ends with "B" on the old
                    // object.
                    if (Variables[variable.MemoryAllocationType].TagBuilder == null)
                    {
                        Variables[variable.MemoryAllocationType].TagBuilder = variable.TagBuilder;
                    }
                    else
                    {
                        Variables[variable.MemoryAllocationType].TagBuilder.Description = variable.TagBuilder.Description;
                        Variables[variable.MemoryAllocationType].Comment = variable.Comment;
                    }
                }
                else
                {
                    // The incoming object itself is stored. If the list holds the same allocation
                    // type twice, the second entry finds this one already present and takes the
                    // update path above.
                    Variables.Add(variable.MemoryAllocationType, variable);
                }
            }
        }

        /// <summary>
        /// Values already set are never changed. Only keys missing from the list are dropped and
        /// new keys are added.
        /// </summary>
        public void UpdateParameters(List<ParameterType> zenrimexParameters)
        {
            //remove parameters not included
            foreach (ParameterType key in Parameters.Keys.ToList())
            {
                if (!zenrimexParameters.Contains(key))
                {
                    Parameters.Remove(key);
                }
            }
            //add new parameters
            foreach (ParameterType type in zenrimexParameters)
            {
                if (!Parameters.ContainsKey(type))
                {
                    // New alarm parameters start at 1 and all other new parameters start unset.
                    // For example, adding HAlarm stores 1, while any other new type stores null.
                    var value = (type== ParameterType.HHAlarm || type == ParameterType.HAlarm || type == ParameterType.LAlarm || type == ParameterType.LLAlarm)? 1: (int?)null;
                    Parameters.Add(type, value);
                }
            }
        }
        
        /// <summary>
        /// The returned order is the order in which the static methods fill their dictionaries.
        /// Without overrides there are 28 allocations. With overrides on, 11 more join in the
        /// middle of their groups, for 39 in all.
        /// </summary>
        private static IEnumerable<IECMemoryAllocationType> GetRequiredAllocations(IECMemory memory)
        {
            List<IECMemoryAllocationType> requiredAllocations = new List<IECMemoryAllocationType>
            {
                IECMemoryAllocationType.DigitalInputsESP,
                IECMemoryAllocationType.DigitalInputsEPT,
                IECMemoryAllocationType.DigitalInputsEPB,
                IECMemoryAllocationType.DigitalInputsBYP,
                IECMemoryAllocationType.DigitalInputsEBS,
                IECMemoryAllocationType.DigitalInputsREC,
            };
            // These five override inputs come right after the base digital inputs, so they join
            // the same group.
            if (memory.EnableMaintenanceOperationOverrides)
            {
                requiredAllocations.Add(IECMemoryAllocationType.DigitalInputsBYM);
                requiredAllocations.Add(IECMemoryAllocationType.DigitalInputsBYO);
                requiredAllocations.Add(IECMemoryAllocationType.DigitalInputsAB2);
                requiredAllocations.Add(IECMemoryAllocationType.DigitalInputsRB2);
                requiredAllocations.Add(IECMemoryAllocationType.DigitalInputsTBO);
            }

            requiredAllocations.Add(IECMemoryAllocationType.AnalogInputsSortedCopyOfInputs);
            requiredAllocations.Add(IECMemoryAllocationType.AnalogInputsChannelAlarmsEPT);
            requiredAllocations.Add(IECMemoryAllocationType.AnalogInputsChannelAlarmsEPB);
            requiredAllocations.Add(IECMemoryAllocationType.AnalogInputsChannelAlarmsBYP);
            requiredAllocations.Add(IECMemoryAllocationType.AnalogInputsChannelAlarmsEBS);
            requiredAllocations.Add(IECMemoryAllocationType.AnalogInputsChannelAlarmsREC);
            // Only one analog override value is added, after the channel alarm copies.
            if (memory.EnableMaintenanceOperationOverrides)
            {
                requiredAllocations.Add(IECMemoryAllocationType.AnalogInputsOMV);
            }

            requiredAllocations.Add(IECMemoryAllocationType.DigitalOutputsSLG);
            requiredAllocations.Add(IECMemoryAllocationType.DigitalOutputsOV0);
            requiredAllocations.Add(IECMemoryAllocationType.DigitalOutputsOV1);
            requiredAllocations.Add(IECMemoryAllocationType.DigitalOutputsSLO);
            requiredAllocations.Add(IECMemoryAllocationType.AnalogOutputsSortedCopyOfOutputs);
            requiredAllocations.Add(IECMemoryAllocationType.ProfibusAlarmsEPT);
            requiredAllocations.Add(IECMemoryAllocationType.ProfibusAlarmsEPB);
            requiredAllocations.Add(IECMemoryAllocationType.ProfibusAlarmsBYP);
            requiredAllocations.Add(IECMemoryAllocationType.ProfibusAlarmsEBS);
            requiredAllocations.Add(IECMemoryAllocationType.ProfibusAlarmsREC);
            requiredAllocations.Add(IECMemoryAllocationType.AnalogInputsAlarmsPresetsPRESET);
            requiredAllocations.Add(IECMemoryAllocationType.AnalogInputsAlarmsPresetsEPT);
            requiredAllocations.Add(IECMemoryAllocationType.AnalogInputsAlarmsPresetsEPB);
            requiredAllocations.Add(IECMemoryAllocationType.AnalogInputsAlarmsPresetsBYP);
            requiredAllocations.Add(IECMemoryAllocationType.AnalogInputsAlarmsPresetsEBS);
            requiredAllocations.Add(IECMemoryAllocationType.AnalogInputsAlarmsPresetsREC);
            // The override presets come last, after the REC preset.
            if (memory.EnableMaintenanceOperationOverrides)
            {
                requiredAllocations.Add(IECMemoryAllocationType.AnalogInputsAlarmsPresetsBYM);
                requiredAllocations.Add(IECMemoryAllocationType.AnalogInputsAlarmsPresetsBYO);
                requiredAllocations.Add(IECMemoryAllocationType.AnalogInputsAlarmsPresetsAB2);
                requiredAllocations.Add(IECMemoryAllocationType.AnalogInputsAlarmsPresetsRB2);
                requiredAllocations.Add(IECMemoryAllocationType.AnalogInputsAlarmsPresetsTBO);
            }

            return requiredAllocations;
        }
    }
}
