using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Architect.FrameworkExtensions.DataAnnotations;
using FdtCore.Project;

namespace Architect.TableSources.TagManagement
{
    /// <summary>
    /// One DTM of the open FDT project: its tag, which the grid edits, where it sits and its type.
    /// </summary>
    public class Item : ItemBase
    {
        private NetworkItem networkItem;

        [DataGridColumn(IsVisible = false)]
        public NetworkItem NetworkItem
        {
            get
            {
                return networkItem;
            }

            set
            {
                networkItem = value;
                // A rename made elsewhere (the network tree) shows here too.
                networkItem.PropertyChanged += NetworkItem_PropertyChanged;
            }
        }

        /// <summary>
        /// A new tag is taken only when it passes the tag rules (not empty, valid characters,
        /// unique in the topology); else the user is told why and the tag stays.
        /// </summary>
        [Display(Name = nameof(Properties.FdtFrame.TagManagement_Tag), ResourceType = typeof(Properties.FdtFrame))]
        public string Tag
        {
            get
            {
                return NetworkItem.Name;
            }

            set
            {
                // As in the topology's own rename, only a different text counts as a change.
                if (string.Equals(value, NetworkItem.Name, StringComparison.InvariantCulture) || !FdtTags.Validate(NetworkItem, value))
                {
                    OnPropertyChanged(nameof(Tag));
                    return;
                }

                NetworkItem.Name = value;
                NetworkItem.HasChanged = true;
                ArchitectApplication.Instance.ActiveProject.HasChanges = true;
            }
        }

        [Display(Name = nameof(Properties.FdtFrame.TagManagement_Path), ResourceType = typeof(Properties.FdtFrame))]
        [DataGridColumn(IsReadOnly = true, AlignToLeft = true)]
        public string Path => FdtFrame.ProjectEnvironment.NetworkTopology.GetItemPath(NetworkItem.ParentId);

        [Display(Name = nameof(Properties.FdtFrame.TagManagement_Type), ResourceType = typeof(Properties.FdtFrame))]
        [DataGridColumn(IsReadOnly = true)]
        public string Type => NetworkItem.TypeName;

        private void NetworkItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(NetworkItem.Name))
            {
                OnPropertyChanged(nameof(Tag));
            }
        }
    }
}
