using System.Windows;
using System.Windows.Controls;

namespace Architect.Dialogs
{
	/// <summary>
	/// Interaction logic for UCProfibusMaster.xaml
	/// </summary>
	public partial class UCProfibusMaster : UserControl
	{
		/// <summary>
		/// The code-behind only loads the XAML, which declares the Redundancy check box.
		/// </summary>
		public UCProfibusMaster()
		{
			this.InitializeComponent();
		}
	}
}
