/*
 * Base for rows that show one boolean IEC address stored on the controller memory. Subclasses
 * supply where that address is read and written through GetAddress and SetAddress. The address is
 * edited in the base address column as a byte.bit number and shown as a BOOL address, and these
 * rows have no quantity.
 */
using Architect.ArchitectureLevels;
using Architect.IECLanguageManager;
using System;

namespace Architect.TableSources.GenAlloc
{
    public abstract class OverridesItem : Item
    {
        public OverridesItem(Controller controller)
        {
            Controller = controller;
            ChildGroupName = Properties.TabularView.IECMemoryAllocationGroupType_MOSOOSBasicCodeGeneration;
        }

        public override int? Size
        {
            get
            {
                return null;
            }

            set
            {
            }
        }

        public override float? MinimumAllocationAddress
        {
            get
            {
                IECAddress add = GetAddress();
                // Encodes byte and bit as one number, so byte 12 bit 3 reads as 12.3.
                return add.AddressByte + (add.AddressBit / 10f);
            }

            set
            {
                if (value != null)
                {
                    // Decodes byte.bit. The value 12.3 becomes decimal 12.3; its fraction 0.3
                    // times 10 gives bit 3, and the truncated whole part gives byte 12. Converting
                    // to decimal first keeps the float's binary error out of the tenths digit.
                    int bitValue = Convert.ToInt32(Math.Truncate(Convert.ToDecimal(value.Value) % 1 * 10));
                    IECAddress address = GetAddress();
                    address.AddressByte = Convert.ToInt32(Math.Truncate(value.Value));
                    address.AddressBit = bitValue;
                    SetAddress(address);
                    // Runs only after a non-null value has been stored through SetAddress; null
                    // writes change nothing.
                    Controller.SetChanges();
                }
            }
        }

        public override string IECAddreesRange
        {
            get
            {
                return IECAddress.Format(this.GetAddress(), IECDataType.BOOL);
            }
        }

        protected abstract IECAddress GetAddress();

        protected abstract void SetAddress(IECAddress address);
    }
}
