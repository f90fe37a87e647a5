using System.Windows;
using Architect.Dialogs;
using Architect.FrameworkExtensions;
using Architect.Properties;

namespace Architect.Dialogs
{
	/// <summary>
	/// This is a type safe wrapper for the MessageBox instance.
	/// </summary>
	/// <remarks>
	/// MessageBox is created in unsafe mode where all the Syncronization Framework is be available from a non graphical
	/// context. This class was created to be able to create instances of MessageBox and invoke them from graphical context.
	/// </remarks>
	public static class CustomMessageBox
	{
		#region Methods

		/// <summary>
		/// The result stays None unless the window has been shown and closed by the time
		/// RunInUIThread returns.
		/// </summary>
		public static MessageBoxResult Show(string messageBoxText)
		{
			var result = MessageBoxResult.None;
			AsyncProvider.RunInUIThread(
				() =>
					{
						CustomMessageBoxWindow messageBoxWindow = new CustomMessageBoxWindow(messageBoxText);
						messageBoxWindow.ShowDialog();
						result = messageBoxWindow.Result;
					});

			return result;
		}

		public static MessageBoxResult Show(string messageBoxText, string windowTitle)
		{
			var result = MessageBoxResult.None;
			AsyncProvider.RunInUIThread(
				() =>
					{
						CustomMessageBoxWindow messageBoxWindow = new CustomMessageBoxWindow(
							messageBoxText,
							windowTitle);
						messageBoxWindow.ShowDialog();
						result = messageBoxWindow.Result;
					});

			return result;
		}

		public static MessageBoxResult Show(string messageBoxText, string windowTitle, MessageBoxImage icon)
		{
			var result = MessageBoxResult.None;
			AsyncProvider.RunInUIThread(
				() =>
					{
						CustomMessageBoxWindow messageBoxWindow = new CustomMessageBoxWindow(
							messageBoxText,
							windowTitle,
							icon);
						messageBoxWindow.ShowDialog();
						result = messageBoxWindow.Result;
					});

			return result;
		}

		/// <summary>
		/// OKCancel, YesNo and YesNoCancel all show two buttons labelled with the resource Yes/No
		/// texts. OK, and any other value, shows one OK button with the second button collapsed.
		/// </summary>
		public static MessageBoxResult Show(
			string messageBoxText,
			string windowTitle,
			string messageBoxDetail,
			MessageBoxImage icon,
			MessageBoxButton button)
		{
			string actionButtonText;
			Visibility secondButtonVisibility;
			string cancelButtonText;

			switch (button)
			{
				case MessageBoxButton.OKCancel:
				case MessageBoxButton.YesNoCancel:
				case MessageBoxButton.YesNo:
					actionButtonText = Resources.DialogButton_Yes;
					cancelButtonText = Resources.DialogButton_No;
					secondButtonVisibility = Visibility.Visible;
					break;
				case MessageBoxButton.OK:
				default:
					actionButtonText = "OK";
					cancelButtonText = Resources.DialogButton_Cancel;
					secondButtonVisibility = Visibility.Collapsed;
					break;
			}

			var result = MessageBoxResult.None;
			AsyncProvider.RunInUIThread(
				() =>
					{
						CustomMessageBoxWindow messageBoxWindow = new CustomMessageBoxWindow(
							messageBoxText,
							windowTitle,
							messageBoxDetail,
							actionButtonText,
							secondButtonVisibility,
							cancelButtonText,
							icon);
						messageBoxWindow.ShowDialog();
						result = messageBoxWindow.Result;
					});

			// The window reports its action button as OK and its second button as Cancel. For
			// Yes/No layouts, these are translated to Yes and No. OKCancel keeps them, and all
			// other results pass through unchanged.
			if ((button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel)
				&& (result == MessageBoxResult.OK || result == MessageBoxResult.Cancel))
			{
				return result == MessageBoxResult.OK ? MessageBoxResult.Yes : MessageBoxResult.No;
			}

			return result;
		}

		/// <summary>
		/// The caller supplies the button texts directly, and the window's result is returned
		/// without translation. By default the action text is empty and the second button is
		/// collapsed.
		/// </summary>
		public static MessageBoxResult Show(
			string messageBoxText,
			string windowTitle,
			string messageBoxDetail,
			string actionButtonText = "",
			Visibility cancelButtonVisibility = Visibility.Collapsed,
			string cancelButtonText = "",
			MessageBoxImage icon = MessageBoxImage.None)
		{
			var result = MessageBoxResult.None;
			AsyncProvider.RunInUIThread(
				() =>
					{
						var messageBoxWindow = new CustomMessageBoxWindow(
							messageBoxText,
							windowTitle,
							messageBoxDetail,
							actionButtonText,
							cancelButtonVisibility,
							cancelButtonText,
							icon);
						messageBoxWindow.ShowDialog();
						result = messageBoxWindow.Result;
					});

			return result;
		}

		#endregion Methods
	}
}
