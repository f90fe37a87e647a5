using System.Collections.Generic;
using System.Windows.Controls;

namespace Architect.FrameworkExtensions.Objects
{
    public class CustomTreeViewItem : TreeViewItem
    {
        /// <summary>
        /// Tag wins over Header, and items with equal identifiers share one expansion state.
        /// </summary>
        public string GroupIdentifier => Tag?.ToString() ?? Header.ToString();
        protected override System.Windows.DependencyObject GetContainerForItemOverride() => new CustomTreeViewItem();
        protected override bool IsItemItsOwnContainerOverride(object item) => item is CustomTreeViewItem;
        
        /// <summary>
        /// Static, so the state survives re-creation of the items. Groups not seen before start
        /// expanded.
        /// </summary>
        static readonly Dictionary<string, bool> RetainedExpandedValues = new Dictionary<string, bool>();

        public bool ExpandedRetainedValue
        {
            get
            {
                if (!RetainedExpandedValues.ContainsKey(GroupIdentifier))
                    RetainedExpandedValues.Add(GroupIdentifier, true);

                return RetainedExpandedValues[GroupIdentifier];
            }
            set { RetainedExpandedValues[GroupIdentifier] = value; }
        }
    }
}
