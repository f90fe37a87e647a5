/*
 * Bundles a message report for an event: the network item concerned, plus the title, text, detail,
 * icon and buttons for a message box.
 */
using System;
using System.Windows;

namespace FdtCore.Project
{
    public class ReportMessageEventArgs : EventArgs
    {
        /// <summary>
        /// The properties are get-only, so this leaves all of them at their defaults.
        /// </summary>
        public ReportMessageEventArgs()
        {
        }

		public ReportMessageEventArgs(NetworkItem item, string title, string text, string detail, MessageBoxImage icon, MessageBoxButton button)
		{
			Item = item;
			Title = title;
			Text = text;
			Detail = detail;
			Icon = icon;
			Button = button;
		}

		public NetworkItem Item { get; }
		public string Title { get; }
		public string Text { get; }
		public string Detail { get; }
		public MessageBoxImage Icon { get; }
		public MessageBoxButton Button { get; }
	}
}
