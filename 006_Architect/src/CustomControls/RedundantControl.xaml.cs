/*
 * Declares a user control that carries a RedundantIdentification value as a bindable WPF
 * dependency property.
 */
using System.Windows;
using System.Windows.Controls;
using Architect.Enums;

namespace Architect.CustomControls
{
    public class RedundantControl : UserControl
    {
        /// <summary>
        /// Registered under the name "RedundantIdentification", with Primary as the default for any
        /// control that never sets it.
        /// </summary>
        public static readonly DependencyProperty IdentificationProperty =
            DependencyProperty.Register(
                "RedundantIdentification",
                typeof(RedundantIdentification),
                typeof(RedundantControl),
                new PropertyMetadata(RedundantIdentification.Primary));

        public RedundantControl()
        {
        }

        /// <summary>
        /// Reads and writes go through the dependency property system, so bindings and styles see
        /// the same value.
        /// </summary>
        public RedundantIdentification RedundantIdentification
        {
            get { return (RedundantIdentification)GetValue(IdentificationProperty); }
            set { SetValue(IdentificationProperty, value); }
        }
    }
}
