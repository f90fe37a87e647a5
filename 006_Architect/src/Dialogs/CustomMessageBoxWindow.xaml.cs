namespace Architect.Dialogs
{
	using Architect.FrameworkExtensions;
	using Architect.FrameworkExtensions.Objects;
	using System.Windows;
	using System.Windows.Controls;
	using static Architect.Dialogs.CustomMessageBox;

	/// <summary>
	/// Interaction logic for CustomMessageBoxWindow.xaml
	/// </summary>
	public partial class CustomMessageBoxWindow : Window
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CustomMessageBoxWindow" /> class.
		/// </summary>
		public CustomMessageBoxWindow()
		{
			// InitializeComponent creates MsgText, MsgBoxDetail and Image_MessageBox, so every
			// constructor calls it before touching those controls.
			this.InitializeComponent();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomMessageBoxWindow" /> class.
		/// </summary>
		/// <param name="messageBoxText">The message box text.</param>
		internal CustomMessageBoxWindow(string messageBoxText)
		{
			this.InitializeComponent();
			this.MessageText = messageBoxText;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomMessageBoxWindow" /> class.
		/// </summary>
		/// <param name="messageBoxText">The message box text.</param>
		/// <param name="windowTitle">The window title.</param>
		internal CustomMessageBoxWindow(string messageBoxText, string windowTitle)
		{
			this.InitializeComponent();
			this.MessageText = messageBoxText;
			// Same as setting WindowTitle, which is only an alias for Window.Title.
			this.Title = windowTitle;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomMessageBoxWindow" /> class.
		/// </summary>
		/// <param name="messageBoxText">The message box text.</param>
		/// <param name="windowTitle">The window title.</param>
		/// <param name="icon">The icon display.</param>
		internal CustomMessageBoxWindow(string messageBoxText, string windowTitle, MessageBoxImage icon)
		{
			this.InitializeComponent();
			this.MessageText = messageBoxText;
			this.WindowTitle = windowTitle;

			// Unlike the detailed constructor, this overload has no None check, so the image is
			// made visible for whatever value is passed.
			this.DisplayImage(icon);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomMessageBoxWindow" /> class.
		/// </summary>
		/// <param name="messageBoxText">The message box text.</param>
		/// <param name="windowTitle">The window title.</param>
		/// <param name="messageBoxDetail">The message box detail.</param>
		/// <param name="actionButtonText">The action button text.</param>
		/// <param name="cancelButtonVisibility">The display state for the cancel button.</param>
		/// <param name="cancelButtonText">The cancel button text.</param>
		/// <param name="icon">The icon display.</param>
		internal CustomMessageBoxWindow(string messageBoxText, string windowTitle, string messageBoxDetail, string actionButtonText = "", Visibility cancelButtonVisibility = Visibility.Collapsed, string cancelButtonText = "", MessageBoxImage icon = MessageBoxImage.None)
		{
			this.InitializeComponent();
			this.MessageText = messageBoxText;
			this.WindowTitle = windowTitle;
			this.MessageBoxDetail = messageBoxDetail;
			this.ActionButtonText = actionButtonText;
			this.CancelButtonVisibility = cancelButtonVisibility;
			this.CancelButtonText = cancelButtonText;

			// The detail row is collapsed in XAML and is shown only when there is text, so a null
			// or empty detail leaves no blank gap under the message.
			if (!string.IsNullOrEmpty(this.MessageBoxDetail))
			{
				this.MsgBoxDetail.Visibility = Visibility.Visible;
			}
			// With None the image stays collapsed and the Auto column takes no width, so the text
			// starts at the left edge.
			if (icon != MessageBoxImage.None)
			{
				this.DisplayImage(icon);
			}
		}

		/// <summary>
		/// Gets or sets the window title.
		/// </summary>
		/// <value><para>
		/// The window title.</para>
		/// </value>
		public string WindowTitle
		{
			get => this.Title;
			set => this.Title = value;
		}

		/// <summary>
		/// Gets or sets the message box body message.
		/// </summary>
		/// <value><para>
		/// The message box body message.</para>
		/// </value>
		public string MessageText
		{
			// There is no backing field. The text lives only in the TextBlock, so this must not be
			// used before InitializeComponent.
			get => this.MsgText.Text;
			set => this.MsgText.Text = value;
		}

		/// <summary>
		/// Gets or sets the message box detail.

		/// </summary>
		/// <value><para>
		/// The message box detail.</para>
		/// </value>
		public string MessageBoxDetail
		{
			get => this.MsgBoxDetail.Text;
			set => this.MsgBoxDetail.Text = value;
		}

		/// <summary>
		/// Gets or sets the action button text.

		/// </summary>
		/// <value><para>
		/// The button text.</para>
		/// </value>
		public string ActionButtonText
		{
			// Button text and visibility go through the same helper extensions that InputDialog
			// uses, because the buttons come from the window template and are not named fields.
			get => this.GetActionButtonText();
			set => this.SetActionButtonText(value);
		}

		/// <summary>
		/// Gets or sets the cancel button text.

		/// </summary>
		/// <value><para>
		/// The button text.</para>
		/// </value>
		public string CancelButtonText
		{
			get => this.GetCancelButtonText();
			set => this.SetCancelButtonText(value);
		}

		/// <summary>
		/// Gets or sets the visibility of cancel button.
		/// </summary>
		public Visibility CancelButtonVisibility
		{
			get => this.GetCancelButtonVisibility();
			set => this.SetCancelButtonVisibility(value);
		}

		/// <summary>
		/// Gets or sets the result of the execution of the window.
		/// </summary>
		public MessageBoxResult Result { get; set; }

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
				// The buttons belong to the window's ControlTemplate, not its content, so they can
				// only be reached through GetTemplateChild once the template is applied. If a
				// template lacks a button, its click is simply never wired.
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
		/// Displays the image.
		/// </summary>
		/// <param name="image">The image.</param>
		private void DisplayImage(MessageBoxImage image)
		{
			this.Image_MessageBox.Source = SystemIconsExtensions.MessagesIcons[image];
			this.Image_MessageBox.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Handles the Click event of the ActionButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void ActionButtonClick(object sender, RoutedEventArgs e)
		{
			// Callers read Result, not DialogResult, which these handlers never set. Closing from
			// the title bar bypasses both handlers and leaves Result at its default, None.
			this.Result = MessageBoxResult.OK;
			this.Close();
		}

		/// <summary>
		/// Handles the Click event of the CancelButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void CancelButtonClick(object sender, RoutedEventArgs e)
		{
			// Escape also ends up here, because the template marks this button IsCancel.
			this.Result = MessageBoxResult.Cancel;
			this.Close();
		}
	}
}
