using System.Windows.Controls;

namespace Architect.CustomControls
{
	public partial class DtmItemSmall : UserControl
	{
		/// <summary>
		/// Small tile: 16-pixel icon with every field on one line.
		/// </summary>
		public DtmItemSmall()
		{
			InitializeComponent();
		}
	}
}
