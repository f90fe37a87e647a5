/*
 * Wraps one catalog entry as a table row. The visible columns read straight from the entry, the
 * subgroup is kept for a hidden group-name column, and an extra column exposes a command that adds
 * the entry to the project.
 */
using Architect.FrameworkExtensions.DataAnnotations;
using Architect.Properties;
using FdtCore.Catalog;
using System.ComponentModel.DataAnnotations;
using System.Windows.Input;

namespace Architect.TableSources.DtmCatalog
{
    public class Item : ItemBase
    {
        [DataGridColumn(IsVisible = false)]
        public CatalogSubGroup SubGroup { get; set; }

        [DataGridColumn(IsVisible = false)]
        public CatalogEntry CatalogEntry { get; set; }

        [Display(Name = @"")]
        [DataGridColumn(IsVisible = true)]
        public ICommand AddDtmToProject
        {
            get
            {
                // The command is built on first read with the CatalogEntry present then; setting
                // CatalogEntry afterwards does not change the existing command.
                if (addDtmToProject == null )
                {
                    addDtmToProject = new AddToProjectCommand( CatalogEntry );
                }
                return addDtmToProject;
            }
        }
        private AddToProjectCommand addDtmToProject;

        /// <summary>
        /// These columns read CatalogEntry on every access instead of copying its values, so it
        /// must be set before the row is displayed.
        /// </summary>
        [Display(Name = nameof(Resources.Shared_Name), ResourceType = typeof(Resources))]
        public string Name => CatalogEntry.Name;

        [Display(Name = nameof(Resources.Shared_Version), ResourceType = typeof(Resources))]
        [DataGridColumn(IsReadOnly = true)]
        public string Version => CatalogEntry.Version;

        [Display(Name = nameof(Resources.Shared_Date), ResourceType = typeof(Resources))]
        [DataGridColumn(IsReadOnly = true)]
        public string Date => CatalogEntry.Date;

        [Display(Name = nameof(Resources.Shared_Vendor), ResourceType = typeof(Resources))]
        [DataGridColumn(IsReadOnly = true)]
        public string Vendor => CatalogEntry.Vendor;

        [Display(Name = nameof(Resources.Shared_VersionWithParameter), ResourceType = typeof(Resources))]
        [DataGridColumn(IsReadOnly = true, DisplayNameParameter = "FDT")]
        public string FdtVersion => CatalogEntry.FdtVersion;

        /// <summary>
        /// Reads SubGroup, which must be set as well; FilteredTab sets both SubGroup and
        /// CatalogEntry when it builds rows.
        /// </summary>
        [Display(Name = "Group Name")]
        [DataGridColumn(IsReadOnly = true, IsVisible = false)]
        public string SubGroupName => SubGroup.Name;
    }
}
