/*
 * Supplies the maintenance override switch row. OverridesItem reads and writes
 * Controller.Memory.MaintenanceOverrideSwitchAddress through the two overrides below, and the
 * label comes from a resource string.
 */
using Architect.ArchitectureLevels;
using Architect.IECLanguageManager;
using Architect.Properties;

namespace Architect.TableSources.GenAlloc
{
    public class MaintenanceOverridesItem : OverridesItem
    {
        public MaintenanceOverridesItem(Controller controller)
              : base(controller)
        {
        }

        public override string Description
        {
            get
            {
                return TabularView.GenAlloc_MOSDigitalInputAddress;
            }
        }

        protected override IECAddress GetAddress()
        {
            return Controller.Memory.MaintenanceOverrideSwitchAddress;
        }

        protected override void SetAddress(IECAddress address)
        {
            Controller.Memory.MaintenanceOverrideSwitchAddress = address;
        }
    }
}
