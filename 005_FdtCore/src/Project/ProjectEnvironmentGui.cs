/*
 * Answers the GUI requests that DTMs make of the project environment. Each request carries a DTM
 * id, which is looked up in the network topology's Parents to find its NetworkItem. Messages go
 * out through MessageProvider, and windows are built by the configuration container. Instances
 * come only from Create, since both constructors are private.
 */
using Fdt.Dtm.Functions;
using Fdt.Frame.Ui;
using OEMFDTContainer.Runtime.Callbacks;
using DTMDialog = OEMFDTContainer.Runtime.Callbacks.DTMDialog;
using System.Windows;

namespace FdtCore.Project
{
	public class ProjectEnvironmentGui : IEnvironmentGui
	{
		private readonly NetworkTopology network;
		private readonly IConfigurationContainer configurationContainer;

		private ProjectEnvironmentGui()
		{
		}

		private ProjectEnvironmentGui(NetworkTopology network, IConfigurationContainer configurationContainer)
		{
			this.network = network;
			this.configurationContainer = configurationContainer;
		}

		public string GetWindowCaption(string dtmId, string defaultCaption, bool defaultCaptionIsApplicationId)
		{
			return string.Empty;
		}

		public bool NotifyUiFunctionFailedToClose(string dtmId, UiFunction uiFunction, string dtmTag, bool unexpectedError)
		{
			// TryGetValue lets an unknown id still produce the error report, just with no item
			// attached.
			var ntw = network.Parents.TryGetValue(dtmId, out NetworkItem networkItem) ? networkItem : null;
			MessageProvider.Report(this, ntw, 
				Properties.Resources.ProjectEnvironmentGui_ErrorClosing , 
				Properties.Resources.ProjectEnvironmentGui_ErrorWhileClosingUI,
				"",
				MessageBoxImage.Error,
				MessageBoxButton.OK);

			return true;
		}

		public IEnvironmentDialog OpenDialog(string dtmId, string caption, bool captionIsApplicationId, bool sizable, IEnvironmentWindowCallback callback)
		{
			return null;
		}

		public IEnvironmentWindow OpenWindow(string dtmId, string caption, string functionId, bool isDefaultOfflineWindow, bool isDefaultOnlineWindow, bool captionIsApplicationId, bool sizable, IEnvironmentWindowCallback callback)
		{
			// Indexed directly, so OpenWindow and ShowDialog need the id to be present in Parents.
			var networkItem = network.Parents[dtmId];
			return configurationContainer.CreateConfiguration(networkItem, callback);
		}
		
		public DTMDialog.ResultMessageEnum ShowDialog(string dtmId, string text, string caption, DTMDialog.MessageButtonsEnum buttons, DTMDialog.MessageTypeEnum type, DTMDialog.DefaultMessageButtonsEnum defaultButton, string helpFile, string helpContext)
		{
			// The DTM's message type picks the text and icon, and its button set is converted for
			// the message box; the chosen result is mapped back to the DTM's result enum.
			var msgResult = MessageProvider.Report(this, network.Parents[dtmId], Properties.Resources.Shared_DeviceMessage, MessageProvider.GetText(type), text, MessageProvider.IconConverter[type], MessageProvider.ButtonConverter[buttons]);
			return MessageProvider.ResultConverter[msgResult];
		}

		public IProgressUi ShowProgress(string dtmId, string caption, CancelEventHandler cancelCallback)
		{
			return null;
		}

		internal static ProjectEnvironmentGui Create(NetworkTopology network, IConfigurationContainer configurationContainer)
		{
			return new ProjectEnvironmentGui(network, configurationContainer);
		}
	}
}
