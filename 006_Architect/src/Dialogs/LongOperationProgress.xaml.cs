using Architect.FrameworkExtensions.Objects;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Architect.Dialogs
{
	// Interaction logic for LongOperationProgress.xaml
	public partial class LongOperationProgress : Window
	{
		#region Constructors

		/// <summary>
		/// This constructor sets no stop action and does not subscribe to completion. Only the
		/// private one does.
		/// </summary>
		public LongOperationProgress()
		{
			this.InitializeComponent();
		}

		private LongOperationProgress(string title, string stopOperationText, Action stopOperation)
		{
			this.InitializeComponent();
			Title = title;
			this.ActionButtonText = stopOperationText;
			this.StopOperation = stopOperation;

			// The dialog closes itself when the long operation completes, as well as when the user
			// presses the action button.
			LongOperation.Instance.Completed += this.LongOperation_Completed;
			this.Closed += (sender, e) => LongOperation.Instance.Completed -= this.LongOperation_Completed;
		}

		#endregion Constructors

		#region Properties

		public string ActionButtonText
		{
			get
			{
				return this.GetActionButtonText();
			}

			set
			{
				this.SetActionButtonText(value);
			}
		}

		private Action StopOperation { get; set; }

		#endregion Properties

		#region Methods

		/// <summary>
		/// Blocks the caller until the dialog closes.
		/// </summary>
		public static void ShowDialog(string title, string stopOperationText, Action stopOperation)
		{
			LongOperationProgress progressDlg = new LongOperationProgress(title, stopOperationText, stopOperation);
			progressDlg.ShowDialog();
		}

		/// <summary>
		/// When overridden in a derived class, is invoked whenever application
		/// code or internal processes (such as a rebuilding layout pass) call
		/// <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called
		/// just before a UI element displays in an application. For more information,
		/// see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			// The click handler is attached only if the template has a Button named
			// "ActionButton". Without one, the dialog can close only on completion.
			if (this.GetTemplateChild("ActionButton") is Button actionButton)
			{
				actionButton.Click += this.ActionButtonClick;
			}

			base.OnApplyTemplate();
		}

		private void ActionButtonClick(object sender, RoutedEventArgs e)
		{
			// The stop request is issued before the window closes.
			this.StopOperation();
			Close();
		}

		private void LongOperation_Completed(object sender, EventArgs e)
		{
			// Completed may be raised off the UI thread, and the window may only be closed on the
			// UI thread.
			AsyncProvider.RunInUIThread(() => Close());
		}

		#endregion Methods
	}
}
