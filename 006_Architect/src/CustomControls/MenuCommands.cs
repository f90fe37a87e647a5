using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using FdtCore.Commands;

namespace Architect.CustomControls
{
    /// <summary>
    /// A menu command that runs its work when clicked (new, open, save, help...).
    /// </summary>
    public class DefaultCommand : CommandControl
    {
    }

    /// <summary>
    /// A command of the menu's context column, acting on the selected device or the catalogue.
    /// </summary>
    public class ContextCommand : CommandControl
    {
    }

    /// <summary>
    /// A menu command that opens and closes a view or panel: besides its normal and hover looks it
    /// shows itself selected while the view is open.
    /// </summary>
    public class ThreeStatesCommand : CommandControl
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(ThreeStatesCommand), new PropertyMetadata(false));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
    }

    /// <summary>
    /// A three-state command of the menu's context column.
    /// </summary>
    public class ThreeStatesContextCommand : ThreeStatesCommand
    {
    }

    /// <summary>
    /// A page of the menu; its DataContext is the <see cref="FdtCore.Commands.CommandsGroup"/> whose
    /// commands it shows, if any.
    /// </summary>
    public class TopMenuCategory : ThreeStatesCommand
    {
    }

    /// <summary>
    /// The menu pages of the selected DTM's command groups: one <see cref="TopMenuCategory"/> per
    /// <see cref="FdtCore.Commands.CommandsGroup"/>.
    /// </summary>
    public class TopMenuCategoryCollection : ItemsControl
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TopMenuCategory();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TopMenuCategory;
        }

        /// <summary>
        /// A page is selected together with its group: the menu selects the page by setting
        /// IsSelected, which a local two-way binding passes on to the group.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ((TopMenuCategory)element).SetBinding(ThreeStatesCommand.IsSelectedProperty, new Binding(nameof(CommandsGroup.IsSelected)) { Mode = BindingMode.TwoWay });
        }
    }

    /// <summary>
    /// The commands of the command groups, one list per group, shown while the group's page is
    /// selected.
    /// </summary>
    public class CommandsTabCollection : ItemsControl
    {
    }
}
