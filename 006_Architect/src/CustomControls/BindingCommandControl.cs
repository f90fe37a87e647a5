using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Architect.CustomControls
{
	/// <summary>
	/// A Button with default and hover images, text, an availability flag, and a sub-command helper
	/// created on demand.
	/// </summary>
	public class BindingCommandControl: Button
	{
		#region Fields

		/// <summary>
		/// Both images fall back to the same placeholder resource. Because the default lives in
		/// metadata, one BitmapImage instance is shared by every control that leaves the image
		/// unset.
		/// </summary>
		public static readonly DependencyProperty DefaultImageProperty = DependencyProperty.Register( "DefaultImage", typeof( ImageSource ), typeof( BindingCommandControl ), new PropertyMetadata( new System.Windows.Media.Imaging.BitmapImage( new Uri( "pack://application:,,,/Images/Menu/command_placeholder.png", UriKind.RelativeOrAbsolute ) ) ) );

		public static readonly DependencyProperty HoverImageProperty = DependencyProperty.Register( "HoverImage", typeof( ImageSource ), typeof( BindingCommandControl ), new PropertyMetadata( new System.Windows.Media.Imaging.BitmapImage( new Uri( "pack://application:,,,/Images/Menu/command_placeholder.png", UriKind.RelativeOrAbsolute ) ) ) );

		public static readonly DependencyProperty TextProperty = DependencyProperty.Register( "Text", typeof( string ), typeof( BindingCommandControl ), new PropertyMetadata( ) );

		/// <summary>
		/// Controls count as available unless IsAvailable is explicitly set to false.
		/// </summary>
		public static readonly DependencyProperty IsAvailableProperty = DependencyProperty.Register( "IsAvailable", typeof( bool ), typeof( BindingCommandControl ), new PropertyMetadata( true ) );

		ShowSubCommands showCommands;

		#endregion

		#region Properties

		public System.Windows.Media.ImageSource DefaultImage
		{
			get => (System.Windows.Media.ImageSource)GetValue( DefaultImageProperty );
			set => SetValue( DefaultImageProperty, value );
		}

		public System.Windows.Media.ImageSource HoverImage
		{
			get => (System.Windows.Media.ImageSource)GetValue( HoverImageProperty );
			set => SetValue( HoverImageProperty, value );
		}

		public string Text
		{
			get => (string)GetValue( TextProperty );
			set => SetValue( TextProperty, value );
		}

		public bool IsAvailable
		{
			get => (bool)GetValue( IsAvailableProperty );
			set => SetValue( IsAvailableProperty, value );
		}

		/// <summary>
		/// The helper is created on first read with this control as its owner, then reused for the
		/// life of the control.
		/// </summary>
		public ShowSubCommands ShowCommands
		{
			get
			{
				if( showCommands == null )
				{
					showCommands = new ShowSubCommands( this );
				}

				return showCommands;
			}
		}

		#endregion
	}
}
