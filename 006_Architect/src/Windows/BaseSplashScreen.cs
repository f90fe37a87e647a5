using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media.Animation;

namespace Architect.Windows
{
    /// <summary>
    /// Base class which must be inherited by all application splash screens
    /// </summary>
    public class BaseSplashScreen : Window
    {
        /// <summary>
        /// The close animation dependency property
        /// </summary>
        public static readonly DependencyProperty CloseAnimationProperty =
            DependencyProperty.Register("CloseAnimation", typeof(Storyboard), typeof(BaseSplashScreen), new PropertyMetadata(null));

        /// <summary>
        /// Base class constructor
        /// </summary>
        public BaseSplashScreen()
            : base()
        {
        }

        /// <summary>
        /// Gets or sets the close animation storyboard.
        /// </summary>
        public Storyboard CloseAnimation
        {
            // Defaults to null, in which case CloseFaded does nothing.
            get { return (Storyboard)GetValue(CloseAnimationProperty); }
            set { SetValue(CloseAnimationProperty, value); }
        }

        /// <summary>
        /// Close the spash screen with the use of its CloseAnimation storyboard
        /// </summary>
        public virtual void CloseFaded()
        {
            // The storyboard starts on the UI thread. This method never closes the window itself;
            // any closing is left to the storyboard.
            AsyncProvider.RunInUIThread(() =>
            {
                if (CloseAnimation != null)
                {
                    this.BeginStoryboard(CloseAnimation);
                }
            });
        }

        /// <summary>
        /// Disables the topmost option during the debugging.
        /// </summary>
        [Conditional("DEBUG")]
        protected void DisableTopmostDebug() => Topmost = false;
    }
}
