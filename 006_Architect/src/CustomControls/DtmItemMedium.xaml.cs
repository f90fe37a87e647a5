using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Architect.CustomControls
{
	public partial class DtmItemMedium : UserControl
	{
		/// <summary>
		/// Medium tile: 32-pixel icon with the same rows as the large one.
		/// </summary>
		public DtmItemMedium()
		{
			InitializeComponent();
		}
	}
}
