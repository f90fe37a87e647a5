namespace Architect.Dialogs
{
	using Architect.ArchitectureLevels;
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for ProtocolsDialog.xaml
	/// </summary>
	public partial class ProtocolsDialog : Window
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ProtocolsDialog"/> class.
		/// </summary>
		public ProtocolsDialog(object dataContext = null)
		{
			this.InitializeComponent();
			// Without an explicit context, the active project's selected device is used, so an
			// active project must exist.
			this.DataContext = dataContext ?? ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.SelectedDevice;
		}

		/// <summary>
		/// Shows the specified data context.
		/// </summary>
		/// <param name="dataContext">The data context.</param>
		public static void Show(object dataContext = null)
		{
			// While the selected device is changing, nothing is shown and the call returns without
			// effect.
			if (!ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.IsChangingSelectedDevice)
			{
				var customProtocol = new ProtocolsDialog(dataContext);
				// The result is ignored because protocol changes are applied as soon as Add or
				// Remove is clicked.
				_ = customProtocol.ShowDialog();
			}
		}

		/// <summary>
		/// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass)
		/// call <see cref="T:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called just before a
		/// UI element displays in an application. For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			// Handles the button click event
			if (this.GetTemplateChild("ActionButton") is Button actionButton)
			{
				// The template has only an OK button. Additions and removals have already taken
				// effect, so closing does not roll them back.
				actionButton.Click += this.ActionButtonClick;
			}

			base.OnApplyTemplate();
		}

		/// <summary>
		/// Handles the Click event of the ActionButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void ActionButtonClick(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
			this.Close();
		}

		/// <summary>
		/// Handles the Click event of the addProtocols control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void AddProtocols_Click(object sender, RoutedEventArgs e)
		{
			// A protocol that does not parse is treated the same as no selection.
			var parsedProtocol = DeviceHelper.ParseProtocol(this.TypeProtocols?.SelectedValue);
			if (this.TypeProtocols.SelectedItem == null || parsedProtocol == null)
			{
				_ = CustomMessageBox.Show(Properties.Resources.ProtocolsDialog_ChooseCommunication,
									ArchitectApplication.Instance.ApplicationName,
									MessageBoxImage.Information);
				return;
			}

			// The protocol is added through the project's segment rather than through this
			// dialog's DataContext.
			ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.AddProtocol(parsedProtocol);

			// Shows the tab list again if a Remove with no tab selected hid it, and selects the
			// first tab when none is selected, so the Remove buttons have a target.
			this.ProtocolsList.Visibility = Visibility.Visible;
			if (this.ProtocolsList.Items != null && this.ProtocolsList.SelectedItem == null)
			{
				this.ProtocolsList.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Handles the Click event of the removeProtocols control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void RemoveProtocols_Click(object sender, RoutedEventArgs e)
		{
			// Check tab selection
			if (this.ProtocolsList == null || this.ProtocolsList.SelectedItem == null)
			{
				// With no tab selected nothing is removed, the tab list is hidden and a message is
				// shown.
				if (this.ProtocolsList != null)
				{
					this.ProtocolsList.Visibility = Visibility.Collapsed;
				}

				_ = CustomMessageBox.Show(Properties.Resources.ProtocolsDialog_ErrorRemove, ArchitectApplication.Instance.ApplicationName);
				return;
			}

			// Remove protocol
			ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.RemoveProtocol(this.ProtocolsList.SelectedItem);
		}
	}
}
