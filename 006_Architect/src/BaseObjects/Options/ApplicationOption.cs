using Architect.FrameworkExtensions.DataAnnotations;
using Architect.Properties;

namespace Architect.BaseObjects.Options
{
    /// <summary>
    /// Handles a change of an option's value.
    /// </summary>
    /// <param name="newValue">The new value.</param>
    public delegate void OptionValueChangedHandler(object newValue);

    /// <summary>
    /// The size of the items drawn in a view.
    /// </summary>
    public enum ItemsSize
    {
        [EnumDescription("Options_Small", typeof(Resources))]
        Small,

        [EnumDescription("Options_Medium", typeof(Resources))]
        Medium,

        [EnumDescription("Options_Large", typeof(Resources))]
        Large
    }

    /// <summary>
    /// The part of the application an options group belongs to.
    /// </summary>
    public enum ApplicationContext
    {
        AutomationArchitecture,
        AssetManagement
    }

    /// <summary>
    /// The options groups.
    /// </summary>
    public enum OptionsGroup
    {
        [EnumDescription("OptionsGroup_Level", typeof(Resources))]
        Levels,

        [EnumDescription("OptionsGroup_TopologyItems", typeof(Resources))]
        TopologyItems
    }

    /// <summary>
    /// A user option of the views: a named value that reports its changes.
    /// </summary>
    public abstract class ApplicationOption
    {
        private object value;

        /// <summary>Occurs when <see cref="Value"/> changes.</summary>
        public event OptionValueChangedHandler ValueChanged;

        /// <summary>Gets the option's display name.</summary>
        public abstract string Name { get; }

        /// <summary>Gets or sets the option's value; a change raises <see cref="ValueChanged"/>.</summary>
        public object Value
        {
            get => value;
            set
            {
                if (Equals(this.value, value))
                {
                    return;
                }

                this.value = value;
                ValueChanged?.Invoke(value);
            }
        }
    }

    /// <summary>
    /// The horizontal alignment of the architecture levels' items.
    /// </summary>
    public class LevelsAlignment : ApplicationOption
    {
        public override string Name => Resources.Options_Alignment;
    }

    /// <summary>
    /// The size of the asset management topology's items.
    /// </summary>
    public class AssetManagementItemsSize : ApplicationOption
    {
        public override string Name => Resources.Options_Size;
    }
}
