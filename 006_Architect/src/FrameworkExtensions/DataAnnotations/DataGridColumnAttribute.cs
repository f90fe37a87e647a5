using System;
using System.Globalization;

namespace Architect.FrameworkExtensions.DataAnnotations
{
    [AttributeUsage(AttributeTargets.All)]
    public class DataGridColumnAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the IsReadonly attribute for DataGrid class.
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Gets or sets the IsVisible attribute for DataGrid class.
        /// </summary>
        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// Gets or sets the DisplayNameParameter attribute for DataGrid class.
        /// Stores the string resources parameters of each specific language resource class.
        /// </summary>
        public string DisplayNameParameter { get; set; }

        public bool AlignToLeft { get; set; }

        /// <summary>
        /// Returns an empty string when no parameter or no resource type is given; with any
        /// resource type other than the two known ones, the parameter itself is returned.
        /// </summary>
        public string GetNameParameter(Type resourceType)
        {
            if (string.IsNullOrEmpty(DisplayNameParameter) || resourceType == null)
            {
                return string.Empty;
            }

            var name = string.Empty;

            if (resourceType == typeof(Properties.TabularView))
            {
                // Uses the current culture, so the column title follows the language active when
                // this is called.
                name = Properties.TabularView.ResourceManager.GetString(DisplayNameParameter, CultureInfo.CurrentCulture);
            }

            if (resourceType == typeof(Properties.Resources))
            {
                name = Properties.Resources.ResourceManager.GetString(DisplayNameParameter, CultureInfo.CurrentCulture);
            }

            // A missing or empty resource entry falls back to the raw parameter text, so a column
            // never ends up without a title.
            if (!string.IsNullOrEmpty(name))
            {
                return name;
            }

            return DisplayNameParameter;
        }
    }
}
