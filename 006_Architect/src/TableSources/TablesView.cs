using System.Collections.Generic;
using System.ComponentModel;
using Architect.ArchitectureLevels;
using Architect.Enums;
using Architect.FrameworkExtensions;

namespace Architect.TableSources
{
    /// <summary>
    /// The tables of the tabular view, one per <see cref="TabsList"/> entry, showing the selected
    /// controller. While attached, a new selection makes every table read its rows again.
    /// </summary>
    public class TablesView
    {
        private static TablesView instance;

        private ArchitectureEnvironment attachedEnvironment;

        private TablesView()
        {
            Tabs = new List<KeyValuePair<string, TabBase>>
            {
                Tab(TabsList.GenAlloc, new GenAlloc.Tab()),
                Tab(TabsList.Profibus, new Profibus.Tab()),
                Tab(TabsList.ClusterArc, new ClusterArc.Tab()),
                Tab(TabsList.DigitalInputs, new DigitalInputs.Tab()),
                Tab(TabsList.AnalogInputs, new AnalogInputs.Tab()),
                Tab(TabsList.DigitalOutputs, new DigitalOutputs.Tab()),
                Tab(TabsList.AnalogOutputs, new AnalogOutputs.Tab()),
                Tab(TabsList.ProfibusAlarms, new ProfibusAlarms.Tab()),
                Tab(TabsList.AnalogInputsAlarmsPresets, new AnalogInputsAlarms.Tab()),
            };
        }

        public static TablesView Instance => instance ?? (instance = new TablesView());

        /// <summary>
        /// The tabs in the order of <see cref="TabsList"/>, each with its title.
        /// </summary>
        public IList<KeyValuePair<string, TabBase>> Tabs { get; }

        /// <summary>
        /// Follows the selected device of the active project and refreshes the tables now.
        /// </summary>
        public void AttachToSelectedDeviceAndNotify()
        {
            DetachFromSelectedDevice();
            attachedEnvironment = ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment;
            attachedEnvironment.PropertyChanged += Environment_PropertyChanged;
            NotifyTabs();
        }

        public void DetachFromSelectedDevice()
        {
            if (attachedEnvironment != null)
            {
                attachedEnvironment.PropertyChanged -= Environment_PropertyChanged;
                attachedEnvironment = null;
            }
        }

        private static KeyValuePair<string, TabBase> Tab(TabsList tab, TabBase source)
        {
            return new KeyValuePair<string, TabBase>(tab.Description(), source);
        }

        private void NotifyTabs()
        {
            foreach (var tab in Tabs)
            {
                tab.Value.NotifyTabContent();
            }
        }

        private void Environment_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ArchitectureEnvironment.SelectedDevice))
            {
                NotifyTabs();
            }
        }
    }
}
