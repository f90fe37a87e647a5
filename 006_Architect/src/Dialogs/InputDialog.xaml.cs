namespace Architect.Dialogs
{
	using Architect.BaseObjects.Verifications;
	using Architect.FrameworkExtensions.Objects;
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using static CustomMessageBox;

	/// <summary>
	/// Interaction logic for InputDialog.xaml.
	/// </summary>
	public partial class InputDialog : Window
	{
		/// <summary>
		/// The text validation
		/// </summary>
		private Predicate<string> textValidation;

		/// <summary>
		/// The default answer
		/// </summary>
		private string defaultAnswer;

		/// <summary>
		/// Initializes a new instance of the <see cref="InputDialog" /> class.
		/// </summary>
		public InputDialog()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="InputDialog" /> class.
		/// </summary>
		/// <param name="question">The question.</param>
		/// <param name="title">The title.</param>
		/// <param name="textValidation">The text validation.</param>
		/// <param name="defaultAnswer">The default answer.</param>
		/// <param name="actionValidation">The action validation.</param>
		public InputDialog(string question, string title, Predicate<string> textValidation, string defaultAnswer, IEnumerable<InputValidation> actionValidation = null)
		{
			this.InitializeComponent();
			this.Title = title;
			this.Question.Content = question;
			this.InputText.Text = defaultAnswer;
			// Kept so an empty submission can put this text back.
			this.defaultAnswer = defaultAnswer;
			this.CancelButtonText = Properties.Resources.DialogButton_Cancel;
			this.CancelButtonVisibility = Visibility.Visible;
			// Called on every PreviewTextInput with only the newly typed text, never the whole
			// field, and without a null check. Text set in code, such as the default answer, does
			// not raise that event and is not checked by it.
			this.textValidation = textValidation;
			// Null becomes an empty list so the loop in ActionButtonClick needs no null check.
			// With no rules, any non-blank text is accepted.
			this.ActionValidation = actionValidation ?? new List<InputValidation>();
		}

		/// <summary>
		/// Gets or sets the action button text.
		/// </summary>
		/// <value>
		/// The button text.
		/// </value>
		public string ActionButtonText
		{
			get => this.GetActionButtonText();
			set => this.SetActionButtonText(value);
		}

		/// <summary>
		/// Gets or sets the cancel button text.
		/// </summary>
		/// <value>
		/// The button text.
		/// </value>
		public string CancelButtonText
		{
			get => this.GetCancelButtonText();
			set => this.SetCancelButtonText(value);
		}

		/// <summary>
		/// Gets or sets the state of the cancel button visibility.
		/// </summary>
		/// <value>
		/// The cancel button visibility.
		/// </value>
		public Visibility CancelButtonVisibility
		{
			get => this.GetCancelButtonVisibility();
			set => this.SetCancelButtonVisibility(value);
		}

		/// <summary>
		/// Gets the answer from the user interaction.
		/// </summary>
		public string Answer => this.InputText.Text;

		/// <summary>
		/// Gets the action validation.
		/// </summary>
		/// <value>
		/// The action validation.
		/// </value>
		private IEnumerable<InputValidation> ActionValidation { get; }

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
			// Check if the input is empty, set default answer and show error message
			if (string.IsNullOrWhiteSpace(this.InputText.Text))
			{
				// Whitespace-only input counts as empty. It is rejected before the
				// ActionValidation rules run, so the rules never see blank text.
				_ = CustomMessageBox.Show(Properties.Resources.Shared_FieldCannotBeEmpty,
					Properties.Resources.Shared_EmptyField, MessageBoxImage.Exclamation);

				// Reset the default answer and give focus to the user
				this.InputText.Text = this.defaultAnswer;
				// The restored text is selected so that typing replaces it. If the default answer
				// is itself blank, the field stays blank.
				this.InputText.SelectAll();
				this.InputText.Focus();
				return;
			}

			// Validate all inputs
			foreach (var validation in this.ActionValidation)
			{
				// Rules run in order and the first failure stops the check. Its message is shown,
				// later rules are not evaluated, and the dialog stays open with the text
				// unchanged.
				if (!validation.Rule.Invoke(this.InputText.Text))
				{
					_ = CustomMessageBox.Show(validation.Message, validation.Title, MessageBoxImage.Exclamation);
					return;
				}
			}

			// Give the accepted result and close dialog
			this.DialogResult = true;
			this.Close();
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
		/// Handles the ContentRendered event of the window control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void Window_ContentRendered(object sender, EventArgs e)
		{
			// Select all and focus to user
			this.InputText.SelectAll();
			// Done on ContentRendered rather than in the constructor because the text box can only
			// take keyboard focus once the window is shown.
			this.InputText.Focus();
		}

		/// <summary>
		/// Handles the <see cref="E:TextInput" /> event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="T:System.Windows.Input.TextCompositionEventArgs" /> instance containing the event data.</param>
		private void IsValidate(object sender, TextCompositionEventArgs e)
		{
			// Validate the input text and ignore if it isn't valid
			e.Handled = !this.textValidation(e.Text);
		}
	}
}
