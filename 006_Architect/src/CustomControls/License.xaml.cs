using Architect.Dialogs;
using Architect.Properties;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using File = System.IO.File;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;

namespace Architect.CustomControls
{
	/// <summary>
	/// Interaction logic for License.xaml
	/// </summary>
	public partial class License : UserControl, INotifyPropertyChanged
	{
		#region Constructor

		public License( )
		{
			InitializeComponent( );
		}

		#endregion

		#region Events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Properties

		private string fingerprintFilePath = string.Empty;
		public string FingerprintFilePath
		{
			get => this.fingerprintFilePath;
			set
			{
				if( this.fingerprintFilePath != value )
				{
					this.fingerprintFilePath = value;
					OnPropertyChanged( nameof( FingerprintFilePath ) );
				}
			}
		}

		private string licenseFilePath = string.Empty;
		public string LicenseFilePath
		{
			get => this.licenseFilePath;
			set
			{
				if( this.licenseFilePath != value )
				{
					this.licenseFilePath = value;
					OnPropertyChanged( nameof( LicenseFilePath ) );
				}
			}
		}

		#endregion

		#region Evetns

		protected void OnPropertyChanged( [CallerMemberName] string propertyName = null )
		{
			PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
		}
		#endregion




		/// <summary>
		/// The receipt path is stored on the shared activation information before ActivateLicense
		/// runs, so activation sees the chosen location. Cancelling the dialog skips activation.
		/// </summary>
		private void ActivateLicense_Click( object sender, RoutedEventArgs e )
		{
            // The suggested name is the serial number plus a suffix; serial 1234 gives
            // "1234_receipt". AddExtension appends the default extension when the user types none.
            SaveFileDialog saveDialog = new SaveFileDialog( )
            {
                Title = "Select where to save the receipt",
                Filter = @"(*.WibuCmRaC) |*.WibuCmRaC",
                DefaultExt = "WibuCmRaC",//default name of file extension
                AddExtension = true,//if the user doesn't write any extension
                FileName = $"{ArchitectLicensing.Instance.ActivationInformation.SerialNumber}_receipt"
            };

            if( saveDialog.ShowDialog( ) == System.Windows.Forms.DialogResult.OK )
			{
				ArchitectLicensing.Instance.ActivationInformation.ReceiptFilePath = saveDialog.FileName;
				ArchitectLicensing.Instance.ActivateLicense( );
			}
		}

		/// <summary>
		/// The chosen file goes both to the bound LicenseFilePath, which raises PropertyChanged,
		/// and to the shared activation information.
		/// </summary>
		private void SelectLicense_Click( object sender, RoutedEventArgs e )
		{
			OpenFileDialog openDialog = new OpenFileDialog( )
			{
				Title = Architect.Properties.License.ArchitectLicensing_ActivationDialog,
				Filter = "License Files (*.WibuCmRaU)|*.WibuCmRaU;",
				Multiselect = false,
			};
			if( openDialog.ShowDialog( ).Value )
			{
				LicenseFilePath = openDialog.FileName;
				ArchitectLicensing.Instance.ActivationInformation.LicenseFilePath = openDialog.FileName;
			}
		}

		/// <summary>
		/// The same ordering as activation applies: the fingerprint path is set before
		/// GenerateFingerprint is called. Cancelling generates nothing.
		/// </summary>
		private void GenerateFingerprint_Click( object sender, RoutedEventArgs e )
		{
            SaveFileDialog saveDialog = new SaveFileDialog( )
            {
                Title = Architect.Properties.License.ArchitectLicensing_FingerprintDialog,

                Filter = @"(*.WibuCmRaC) |*.WibuCmRaC",
                DefaultExt = "WibuCmRaC",//default name of file extension
                AddExtension = true,//if the user doesn't write any extension
                FileName = $"{ArchitectLicensing.Instance.ActivationInformation.SerialNumber}_fingerprint"
            };

			if( saveDialog.ShowDialog( ) == System.Windows.Forms.DialogResult.OK )
			{
				ArchitectLicensing.Instance.ActivationInformation.FingerprintFilePath = saveDialog.FileName;
				ArchitectLicensing.Instance.GenerateFingerprint( );
			}
		}

		private void KeepLicense_Click( object sender, RoutedEventArgs e )
		{
			Close( );
		}

		/// <summary>
		/// The hosting window must have been opened with ShowDialog, because WPF throws when
		/// DialogResult is set on a modeless window. Setting it to true makes ShowDialog return
		/// true.
		/// </summary>
		private void Close( )
		{
			Window window = Window.GetWindow( this );
			window.DialogResult = true;
			window.Close( );
		}
	}
}
