/*
 * Defines the base grid row. Each property is a column whose header comes from a TabularView
 * resource, and the two hidden group name columns are used to group rows. Without an override,
 * Description and IECAddreesRange are null, the two base address columns read null and ignore
 * writes, and Size keeps its last non-null value.
 */
using Architect.FrameworkExtensions.DataAnnotations;
using Architect.Properties;
using System.ComponentModel.DataAnnotations;

namespace Architect.TableSources.GenAlloc
{
    // The source rows are all based on a simple object
    public class Item : ItemBase
    {
        /// <summary>
        /// Hidden column. Tab groups rows by it first and by ChildGroupName second.
        /// </summary>
        [DataGridColumn(IsVisible = false)]
        public string ParentGroupName { get; set; }

        [DataGridColumn(IsVisible = false)]
        public string ChildGroupName { get; set; }

        [Display(Name = nameof(TabularView.GenAlloc_Description), ResourceType = typeof(TabularView))]
        [DataGridColumn(IsReadOnly = true)]
        public virtual string Description { get; }

        private int? size;

        [Display(Name = nameof(TabularView.GenAlloc_Quantity), ResourceType = typeof(TabularView))]
        public virtual int? Size { 
            get 
            {
                return this.size;
            } 
            set 
            {
                // A null write keeps the previous value, so clearing a cell does not erase the
                // stored quantity.
                if(value != null)
                {
                    this.size = value;
                }
            } 
        }

        [Display(Name = nameof(TabularView.GenAlloc_IECBaseAddress), ResourceType = typeof(TabularView))]
        public virtual float? MinimumAllocationAddress
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        [Display(Name = nameof(TabularView.GenAlloc_IECAddress), ResourceType = typeof(TabularView))]
        public virtual string IECAddreesRange { get; }

        [Display(Name = nameof(TabularView.GenAlloc_NetBaseAddress), ResourceType = typeof(TabularView))]
        public virtual int? ModbusStartAddress
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        [Display(Name = nameof(TabularView.GenAlloc_NetAddress), ResourceType = typeof(TabularView))]
        public virtual string ModbusAddressRange { get; }
    }
}
