/*
 * Presents project data as tables. Showing the view turns the application's table display on,
 * listens to the device selector and attaches TablesView to the selected device. Hiding undoes
 * each of these steps. The selector pushes a user's choice to its binding source only outside
 * programmatic device changes. InvertBoolean negates booleans for bindings.
 */
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using Architect.TableSources;

namespace Architect.CustomControls
{
    /// <summary>
    /// Interaction logic for TabularView.xaml
    /// </summary>
    public partial class TabularView : UserControl, ICollapsibleControl
    {
        public TabularView()
        {
            InitializeComponent();
        }

        #region ICollapsibleControl Members

        public void Show()
        {
            Visibility = System.Windows.Visibility.Visible;
            ArchitectApplication.Instance.ShowTables = true;
            SelectedIcom.SelectionChanged += SelectedIcom_SelectionChanged;
            TablesView.Instance.AttachToSelectedDeviceAndNotify();

            // With no device selected in the project, the selector is emptied so that it matches
            // the project's empty selection.
            if (!ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.HasDeviceSelected)
            {
                SelectedIcom.SelectedIndex = -1;
            }
        }

        public void Hide()
        {
            Visibility = System.Windows.Visibility.Collapsed;
            ArchitectApplication.Instance.ShowTables = false;
            SelectedIcom.SelectionChanged -= SelectedIcom_SelectionChanged;
            TablesView.Instance.DetachFromSelectedDevice();
        }

        #endregion

        private void SelectedIcom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            bool isChangingSelectedDevice = ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.IsChangingSelectedDevice;
            // Skipping null items and programmatic device changes keeps cleared selections and
            // echoed updates from being written back to the binding source.
            if (SelectedIcom != null && SelectedIcom.SelectedItem != null && !isChangingSelectedDevice)
            {
                SelectedIcom.GetBindingExpression(System.Windows.Controls.Primitives.Selector.SelectedItemProperty).UpdateSource();
            }
        }

    }

    public class InvertBoolean : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a boolean, including null, converts to false; true gives false
            // and false gives true.
            bool? isVisible = value as bool?;
            return isVisible.HasValue && !isVisible.Value;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            bool? boolVal = value as bool?;
            // Converting back, null or a non-boolean stays null instead of becoming true or false.
            return !boolVal.HasValue ? null : (object)!boolVal.Value;
        }
    }
}
