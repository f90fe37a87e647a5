using System;
using System.Collections.Generic;

using Architect.BaseObjects.Verifications;
using Architect.Dialogs;

using FdtCore.Project;

namespace Architect
{
    /// <summary>
    /// Validates the tags users give to network items and handles tag edit requests from the
    /// topology.
    /// </summary>
    internal static class FdtTags
    {
        /// <summary>
        /// Method called when Architect executable is loaded, to hook the tags edits.
        /// </summary>
        internal static void Startup()
        {
            // Each call adds another subscription, so it is meant to run once.
            NetworkTopology.EditTagRequested += NetworkTopology_EditItemTag;
        }

        /// <summary>
        /// Method called to validate the inputted text.
        /// </summary>
        /// <param name="editingItem">The item being edited.</param>
        /// <param name="inputText">The inputted text to validate.</param>
        internal static bool Validate(NetworkItem editingItem, string inputText)
        {
            // Rules run in order and stop at the first failure. Only that failure's message is
            // shown, and later rules, such as the uniqueness check, are not evaluated.
            foreach (var validation in GetRules(editingItem))
            {
                if (!validation.Rule.Invoke(inputText))
                {
                    CustomMessageBox.Show(validation.Message, validation.Title, System.Windows.MessageBoxImage.Exclamation);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Order: not empty, valid characters, unique in the topology. The sequence is lazy, so the
        /// topology is read only when the third rule is reached.
        /// </summary>
        private static IEnumerable<InputValidation> GetRules(NetworkItem editingItem)
        {
            yield return new InputValidation(name => !string.IsNullOrWhiteSpace(name), Properties.Resources.Shared_EmptyField, Properties.Resources.Shared_FieldCannotBeEmpty);

            yield return new InputValidation(Validations.IsValidForTags, Properties.Resources.ArchitectProject_InvalidFormatTag, Properties.Resources.ArchitectProject_InvalidCharacterTag);

            var topology = FdtFrame.ProjectEnvironment.NetworkTopology;
            yield return new InputValidation(name => topology.IsUniqueName(editingItem, name), Properties.Resources.ArchitectProject_RepeatedTag, Properties.Resources.ArchitectProject_TagAlreadyUsed);
        }

        private static string NetworkTopology_EditItemTag(object sender, EventArgs e)
        {
            // A sender that is not a NetworkItem gives null here, and reading Name then throws
            // NullReferenceException.
            var item = sender as FdtCore.Project.NetworkItem;
            var currentTag = item.Name;

            var inputDialog = new InputDialog(Properties.Resources.ArchitectProject_EnterItemTag, Properties.Resources.ArchitectProject_EditItemTag, Validations.IsValidForTags, currentTag, GetRules(item));

            // Cancelling the dialog returns the current tag, so the item keeps its name.
            return inputDialog.ShowDialog() == true ? inputDialog.Answer : currentTag;
        }
    }
}
