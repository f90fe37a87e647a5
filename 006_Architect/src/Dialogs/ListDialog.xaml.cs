namespace Architect.Dialogs
{
	using Architect.BaseObjects;
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for ListDialog.xaml
	/// </summary>
	public partial class ListDialog : Window, INotifyPropertyChanged
	{
		/// <summary>
		/// Starts non-null so the ItemsSource binding has a collection before the constructor
		/// replaces it.
		/// </summary>
		private ObservableCollection<HardwareBase> items = new ObservableCollection<HardwareBase>();

		/// <summary>
		/// Gets the items.
		/// </summary>
		/// <value>The items.</value>
		public ObservableCollection<HardwareBase> Items
		{
			get => this.items;
			private set
			{
				this.items = value;
				// ItemsSource binds to Items through the ancestor Window. Assigning a new
				// collection is only picked up because of this notification.
				this.OnPropertyChanged(nameof(this.Items));
			}
		}

		/// <summary>
		/// Gets the selected item.
		/// </summary>
		/// <value>The selected item.</value>
		public HardwareBase SelectedItem { get; private set; }

		/// <summary>
		/// Gets the selected items.
		/// </summary>
		/// <value>The selected items.</value>
		public IList<HardwareBase> SelectedItems { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ListDialog"/> class.
		/// </summary>
		public ListDialog(string title, string description, IEnumerable<HardwareBase> items, bool allowSelectMultiple)
		{
			this.InitializeComponent();
			// Copies the sequence, so later changes to the caller's source are not shown. A null
			// sequence throws here.
			this.Items = new ObservableCollection<HardwareBase>(items);
			this.Title = title;
			this.SelectionDescription.Text = description;

			if (allowSelectMultiple)
			{
				// Extended allows Ctrl/Shift selection. The mode set here decides whether OK fills
				// SelectedItem or SelectedItems. Only one of them is ever filled and the other
				// stays null.
				this.DevicesToSelect.SelectionMode = SelectionMode.Extended;
			}
		}

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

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
				actionButton.Click += this.ActionButtonClick;
			}

			// Handles the button click event
			if (this.GetTemplateChild("CancelButton") is Button cancelButton)
			{
				cancelButton.Click += this.CancelButtonClick;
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
			// In Single mode only SelectedItem is set, and SelectedItems remains null.
			if (this.DevicesToSelect.SelectionMode == SelectionMode.Single && this.DevicesToSelect.SelectedItem != null)
			{
				if (this.DevicesToSelect.SelectedItem is HardwareBase item)
				{
					this.SelectedItem = item;
					this.DialogResult = true;
					this.Close();
				}
			}
			else if ((this.DevicesToSelect.SelectionMode == SelectionMode.Multiple ||
					 this.DevicesToSelect.SelectionMode == SelectionMode.Extended) && this.DevicesToSelect.SelectedItems != null &&
					 this.DevicesToSelect.SelectedItems.Count > 0)
			{
				this.SelectedItems = new List<HardwareBase>();
				// Copies the entries so the result does not depend on the ListBox's live selection
				// after the window closes.
				foreach (HardwareBase item in this.DevicesToSelect.SelectedItems)
				{
					this.SelectedItems.Add(item);
				}

				this.DialogResult = true;
				this.Close();
			}
			else
			{
				// With no selection the dialog stays open, and the user must pick an item or
				// cancel.
				_ = CustomMessageBox.Show(Properties.Resources.ListDialog_NoItemSelected,
						ArchitectApplication.Instance.ApplicationName,
						MessageBoxImage.Asterisk);
			}
		}

		/// <summary>
		/// Handles the Click event of the CancelButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void CancelButtonClick(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Close();
		}

		/// <summary>
		/// Handles the <see cref="E:Closing" /> event of the ListDialog control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="CancelEventArgs"/> instance containing the event data.</param>
		private void ListDialog_Closing(object sender, CancelEventArgs e)
		{
			// Any close that was not an accept ends with DialogResult false rather than null.
			if (!this.DialogResult.GetValueOrDefault())
			{
				this.DialogResult = false;
			}
		}

		/// <summary>
		/// Handles the <see cref="E:PropertyChanged" /> event if the ListDialog control.
		/// </summary>
		/// <param name="name">The name.</param>
		private void OnPropertyChanged(string name) => this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
	}
}
