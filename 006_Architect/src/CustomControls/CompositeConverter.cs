/*
 * Chains value converters so one binding can apply several in turn: Convert passes each
 * converter's output to the next in list order, and ConvertBack walks the same list from last to
 * first.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Windows.Markup;

namespace Architect.CustomControls
{
    /// <summary>
    /// Child elements written inside the converter in XAML are added to Converters.
    /// </summary>
    [ContentProperty("Converters")]
    public class CompositeConverter : IValueConverter
    {
        public Collection<IValueConverter> Converters { get; } = new Collection<IValueConverter>();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With an empty list the input comes back unchanged, and every converter receives the
            // same targetType, parameter and culture.
            foreach (var converter in Converters)
                value = converter.Convert(value, targetType, parameter, culture);

            return value;
        }

        /// <summary>
        /// Runs the converters in the reverse of the list order used by Convert.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            for (int i = Converters.Count - 1; i >= 0; i--)
                value = Converters[i].ConvertBack(value, targetType, parameter, culture);

            return value;
        }
    }
}
