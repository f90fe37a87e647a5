/*
 * Supplies the operational override switch row. OverridesItem reads and writes
 * Controller.Memory.OperationOverrideSwitchAddress through the two overrides below, and the label
 * comes from a resource string.
 */
using Architect.ArchitectureLevels;
using Architect.IECLanguageManager;
using Architect.Properties;

namespace Architect.TableSources.GenAlloc
{
    public class OperationalOverridesItem : OverridesItem
    {
        public OperationalOverridesItem(Controller controller)
              : base(controller)
        {
        }

        public override string Description
        {
            get
            {
                return TabularView.GenAlloc_OOSDigitalInputAddress;
            }
        }

        protected override IECAddress GetAddress()
        {
            return Controller.Memory.OperationOverrideSwitchAddress;
        }

        protected override void SetAddress(IECAddress address)
        {
            Controller.Memory.OperationOverrideSwitchAddress = address;
        }
    }
}
