/*
 * Reports a failed synchronization of a DTM's data to the user as an error, attaching the DTM's
 * network item when its id is found in the topology.
 */
using OEMFDTContainer.Runtime.Callbacks;
using System.Windows;

namespace FdtCore.Project
{
	public class ProjectMultiUser : IMultiUserEnvironment
	{
		private readonly NetworkTopology network;

		private ProjectMultiUser()
		{
		}

		private ProjectMultiUser(NetworkTopology network)
		{
			this.network = network;
		}
		
		public bool DTMDataSynchronizationFailed(string dtmId)
		{
			var ntw = network.Parents.TryGetValue(dtmId, out NetworkItem networkItem) ? networkItem : null;
			MessageProvider.Report(this, ntw,
						 Properties.Resources.ProjectMultiUser_SynchronizationError,
						 Properties.Resources.ProjectMultiUser_ErrorSynchronizingDeviceData,
						 "",
						 MessageBoxImage.Error,
						 MessageBoxButton.OK);

			// Returns false after reporting, whether or not the item was found.
			return false;
		}

		internal static ProjectMultiUser Create(NetworkTopology network)
		{
			return new ProjectMultiUser(network);
		}
	}
}
