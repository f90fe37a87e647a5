using System.ComponentModel;
using Architect.ArchitectureLevels;
using Architect.FrameworkExtensions.DataAnnotations;

namespace Architect.TableSources
{
    /// <summary>
    /// Base of the table rows. The numbering and layout members are read by the grid's row header
    /// and styles, so they are hidden as columns.
    /// </summary>
    public class ItemBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The row's number in its table, from 0; set by TabBase.ProcessItemsIdsAndProperties.
        /// </summary>
        [DataGridColumn(IsVisible = false)]
        public int Id { get; set; }

        [DataGridColumn(IsVisible = false)]
        public double RowHeaderWidth { get; set; }

        /// <summary>
        /// The width the row number takes inside the header.
        /// </summary>
        [DataGridColumn(IsVisible = false)]
        public double IdWidth => RowHeaderWidth - RowHeaderDefinitions.Padding;

        /// <summary>
        /// 0 for even rows and 1 for odd rows, so the rows alternate their background.
        /// </summary>
        [DataGridColumn(IsVisible = false)]
        public int AlternationIndex => Id % 2;

        /// <summary>
        /// The controller whose memory the generic allocation rows edit.
        /// </summary>
        [DataGridColumn(IsVisible = false)]
        public Controller Controller { get; set; }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
