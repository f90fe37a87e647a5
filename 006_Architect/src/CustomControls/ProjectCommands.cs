using Architect.Dialogs;
using Architect.Properties;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Architect.CustomControls
{
	/// <summary>
	/// Used to call project commands.
	/// </summary>
	public class ProjectCommands: INotifyPropertyChanged
	{
		#region Fields

		static ProjectCommands instance;
		bool isRunning;

		#endregion

		#region Constructor

		ProjectCommands( )
		{ }

		#endregion

		#region Events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Properties

		public static ProjectCommands Instance
		{
			get
			{
				if( instance == null )
				{
					instance = new ProjectCommands( );
				}

				return instance;
			}
		}

		public bool IsRunning
		{
			get => this.isRunning;

			set
			{
				if( value != this.isRunning )
				{
					this.isRunning = value;
					OnPropertyChanged( nameof( IsRunning ) );
				}
			}
		}

		static ActiveProjectWindow ProjectWindow => ActiveProjectWindow.Instance;

		#endregion Properties

		#region Methods

		/// <summary>
		/// Opens a desired project.
		/// </summary>
		public void Open( )
		{
			// A request made while another command is running is dropped, not queued.
			if( IsRunning )
				return;

			this.IsRunning = true;

			// The flag must be reset before returning, or every later command would stay blocked.
			if( ConnectionManager.Instance.IsConnected == false )
			{
				CustomMessageBox.Show( string.Format( CultureInfo.CurrentCulture, Resources.Shared_ApplicationIsDisconnected, ArchitectApplication.Instance.ApplicationName ), ArchitectApplication.Instance.ApplicationName );
				this.IsRunning = false;
				return;
			}

			// The current project is saved first, then the dialog opens on the UI thread.
			// IsRunning clears only after the dialog closes, so commands stay blocked while it is
			// open.
			AsyncProjectManager.SaveAsync
			(
				completedCallback: ( ) =>
				{
					AsyncProvider.RunInUIThread
					(
						( ) =>
						{
							Architect.Windows.Open setProject = new Architect.Windows.Open( ProjectWindow );
							InitializeVisualState( setProject.ShowDialog( ).Value );
							this.IsRunning = false;
						}
					);
				}
			);
		}

		/// <summary>
		/// Creates a new project.
		/// </summary>
		public void New( )
		{
			if( this.IsRunning )
				return;

			this.IsRunning = true;

			if( ConnectionManager.Instance.IsConnected == false )
			{
				CustomMessageBox.Show( string.Format( CultureInfo.CurrentCulture, Resources.Shared_ApplicationIsDisconnected, ArchitectApplication.Instance.ApplicationName ), ArchitectApplication.Instance.ApplicationName );
				this.IsRunning = false;
				return;
			}

			AsyncProjectManager.SaveAsync
			(
				completedCallback: ( ) =>
				{
					AsyncProvider.RunInUIThread
					(
						( ) =>
						{
							Architect.Windows.CreateProjectWindow projectWindow = new Architect.Windows.CreateProjectWindow( ProjectWindow );
							InitializeVisualState( projectWindow.ShowDialog( ).Value );
							this.IsRunning = false;
						}
					);
				}
			);
		}

		/// <summary>
		/// Synchronize project.
		/// </summary>
		public void Synchronize( )
		{
			if( this.IsRunning )
				return;

			this.IsRunning = true;

			// IsRunning is cleared only in the completion callback, so it stays set for the whole
			// asynchronous operation.
			AsyncProjectManager.SynchronizeAsync
			(
				( ) =>
				{
					this.IsRunning = false;
				}
			);
		}

		/// <summary>
		/// Save the project.
		/// </summary>
		public void Save( )
		{
			if( this.IsRunning )
				return;

			this.IsRunning = true;

			AsyncProjectManager.SaveAsync
			(
				( ) =>
				{
					this.IsRunning = false;
				}
			);
		}

		/// <summary>
		/// IsRunning changes inside asynchronous callbacks. Raising the event through the UI thread
		/// keeps bound handlers on that thread.
		/// </summary>
		protected void OnPropertyChanged( string name )
		{
			AsyncProvider.RunInUIThread
			(
				( ) =>
				{
					PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( name ) );
				}
			);
		}

		/// <summary>
		/// The argument is the dialog result. On true, views reset with only the properties panel
		/// expanded. The project menu page is selected either way.
		/// </summary>
		static void InitializeVisualState( bool initialize )
		{
			if( initialize )
			{
				ProjectWindow.ViewsContainer.SelectView( selectAssetTopology: true );
				ProjectWindow.ViewsContainer.ResetControls( );
				ProjectWindow.MainMenu.ValidateMenuCategories( );
			}

			ProjectWindow.MainMenu.SelectMenu( ProjectWindow.MainMenu.MenuProjectPage );
		}
		#endregion Methods
	}
}
