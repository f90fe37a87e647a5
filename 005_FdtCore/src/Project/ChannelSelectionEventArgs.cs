/*
 * Carries a channel choice through an event; SelectedChannel stays null until a handler assigns a
 * DtmChannel holding name, id and assigned-DTM text.
 */
using System;

namespace FdtCore.Project
{
	public class ChannelSelectionEventArgs : EventArgs
	{
		public ChannelSelectionEventArgs()
		{
		}

		public DtmChannel SelectedChannel { get; set; } = null;
	}

	public class DtmChannel
	{
		public DtmChannel(string name, string id, string dtmsAssigned)
		{
			Name = name;
			Id = id;
			DtmsAssigned = dtmsAssigned;
		}

		public string Name { get; set; }
		public string Id { get; set; }
		public string DtmsAssigned { get; set; }
	}
}
