using System.Windows;
using System.Windows.Controls;

namespace Architect.CustomControls
{
    /// <summary>
    /// A side panel of a view (library, properties, options, server settings, log), opened and
    /// closed from the menu.
    /// </summary>
    public class SideControl : UserControl, ICollapsibleControl
    {
        public virtual void Show()
        {
            Visibility = Visibility.Visible;
        }

        public virtual void Hide()
        {
            Visibility = Visibility.Collapsed;
        }

        public virtual void ShowOrHide()
        {
            if (Visibility == Visibility.Visible)
            {
                Hide();
            }
            else
            {
                Show();
            }
        }
    }
}
