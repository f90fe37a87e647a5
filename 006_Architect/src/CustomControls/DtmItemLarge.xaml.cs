using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Architect.CustomControls
{
	public partial class DtmItemLarge : UserControl
	{
		/// <summary>
		/// Large tile: 48-pixel icon beside tag, channel and address rows.
		/// </summary>
		public DtmItemLarge()
		{
			InitializeComponent();
		}
	}
}
