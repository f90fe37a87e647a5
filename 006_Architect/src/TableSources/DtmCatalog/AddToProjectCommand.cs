using System;
using System.Windows.Input;
using FdtCore.Catalog;

namespace Architect.TableSources.DtmCatalog
{
    /// <summary>
    /// Adds the DTM of a catalogue entry to the open FDT project, below the selected network item
    /// (at the root when none is selected).
    /// </summary>
    public class AddToProjectCommand : ICommand
    {
        private readonly CatalogEntry catalogEntry;

        public AddToProjectCommand(CatalogEntry catalogEntry)
        {
            this.catalogEntry = catalogEntry;
        }

        /// <summary>
        /// The answer follows the project's selection, so it is asked again whenever WPF
        /// requeries its commands.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return FdtFrame.ProjectEnvironment?.NetworkTopology != null && FdtFrame.Catalog != null
                && FdtFrame.ProjectEnvironment.CanAddDtm(catalogEntry, FdtFrame.Catalog);
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                FdtFrame.ProjectEnvironment.AddDtm(catalogEntry);
            }
        }
    }
}
