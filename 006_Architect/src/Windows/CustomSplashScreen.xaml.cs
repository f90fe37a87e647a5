using System;

namespace Architect.Windows
{
    /// <summary>
    /// The splash screen shown while the application starts: name, version and the startup task
    /// running. CloseFaded fades it out, and the end of the fade closes it.
    /// </summary>
    public partial class CustomSplashScreen : BaseSplashScreen
    {
        public CustomSplashScreen()
        {
            InitializeComponent();
            DisableTopmostDebug();
        }

        private void CloseAnimation_Completed(object sender, EventArgs e)
        {
            Close();
        }
    }
}
