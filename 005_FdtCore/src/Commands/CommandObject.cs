using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace FdtCore.Commands
{
    /// <summary>
    /// Something that holds menu commands: a group, or a command with sub-commands.
    /// </summary>
    public interface IContainCommands
    {
        List<CommandObject> Commands { get; }
    }

    /// <summary>
    /// A menu command. Its name is the resource named by NameIdentifier, or the identifier itself
    /// when there is no such resource; by itself it only holds sub-commands.
    /// </summary>
    public class CommandObject : ICommand, IContainCommands
    {
        public CommandObject(string nameIdentifier)
        {
            NameIdentifier = nameIdentifier;
        }

        /// <summary>
        /// What a command can do follows the device's state and the running operation, so it is
        /// asked again whenever WPF requeries its commands.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public string NameIdentifier { get; protected set; }

        public virtual string Name => LongOperation.GetText(NameIdentifier);

        public string ToolTip { get; protected set; }

        public List<CommandObject> Commands { get; } = new List<CommandObject>();

        /// <summary>Shown while any of its sub-commands is.</summary>
        public virtual bool IsVisible => Commands.Any(command => command.IsVisible);

        public virtual bool CanExecute(object parameter)
        {
            return false;
        }

        public virtual void Execute(object parameter)
        {
        }
    }

    /// <summary>
    /// A menu page of commands, such as the operations of a device.
    /// </summary>
    public class CommandsGroup : BaseObject, IContainCommands
    {
        private bool isSelected;

        public CommandsGroup(string nameId, string toolTip)
        {
            NameIdentifier = nameId;
            ToolTip = toolTip;
        }

        public string NameIdentifier { get; }

        public string Name => LongOperation.GetText(NameIdentifier);

        public string ToolTip { get; }

        public List<CommandObject> Commands { get; } = new List<CommandObject>();

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public bool IsVisible => Commands.Any(command => command.IsVisible);
    }
}
