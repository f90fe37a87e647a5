using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Architect.CustomControls
{
	public class ShowSubCommands : ICommand
	{
		private FrameworkElement element;

		public event EventHandler CanExecuteChanged;

		internal PlacementMode Placement { get; set; }

		public ShowSubCommands(FrameworkElement element)
		{
			this.element = element;
			// The element must already have a ContextMenu, or this throws. The handler stays
			// attached for this command's lifetime.
			this.element.ContextMenu.Opened += ContextMenu_Opened;
		}

		public bool CanExecute(object parameter)
		{
			return true;
		}

		public void Execute(object parameter)
		{
			element.ContextMenu.IsEnabled = true;
			element.ContextMenu.PlacementTarget = element;
			element.ContextMenu.StaysOpen = true;
			element.ContextMenu.IsOpen = true;
		}

		void ContextMenu_Opened(object sender, RoutedEventArgs e)
		{
			// Placement is copied on every opening, so a new value takes effect the next time the
			// menu opens.
			element.ContextMenu.Placement = Placement;
		}

		void OnCanExecutedChanged(object sender, EventArgs e)
		{
			CanExecuteChanged?.Invoke(sender, e);
		}
	}
}
