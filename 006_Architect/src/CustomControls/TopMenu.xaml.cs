using Architect.ArchitectureLevels;
using Architect.ArchitectureLevels.DeviceComponents;
using Architect.Dialogs;
using Architect.Help;
using Architect.TableSources.DtmCatalog;
using Architect.Windows;
using FdtCore;
using FdtCore.Commands;
using FdtCore.Project;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Architect.TableSources.TagManagement;
using System.Diagnostics.CodeAnalysis;

namespace Architect.CustomControls
{
    public partial class TopMenu : UserControl
    {
        private readonly List<TopMenuCategory> defaultCommands = new List<TopMenuCategory>();

        public TopMenu()
        {
            InitializeComponent();
            
            defaultCommands.Add(MenuProjectPage);
            defaultCommands.Add(MenuAssetManagementPage);
            defaultCommands.Add(MenuAutomationArchitecturePage);
            defaultCommands.Add(MenuViewPage);
            defaultCommands.Add(MenuTopologyPage);
            defaultCommands.Add(MenuHelpPage);

            SelectMenu(MenuProjectPage);
        }

        private static ActiveProjectWindow ProjectWindow
        {
            get
            {
                return ActiveProjectWindow.Instance;
            }
        }

        internal void SelectMenu(object sender)
        {
            TopMenuCategory menuItem = sender as TopMenuCategory;

            if (menuItem != null)
            {
                menuItem.IsSelected = true;

                OnMenuSelection(menuItem);
            }
        }

        /// <summary>
        /// Validate the contextual menu categories.
        /// If there is a selected category the menu will
        /// show its respective device commands.
        /// If there isn't a selected category then the menu
        /// will show it's respective device commands or
        /// the architecture commands.
        /// </summary>
        internal void ValidateMenuCategories()
        {
            NetworkTopology networkTopology = FdtFrame.ProjectEnvironment?.NetworkTopology;

            if (networkTopology == null)
            {
                MenuTopologyPage.IsSelected = false;
                return;
            }

            TopMenuCategory selectedDefaultCategory = defaultCommands.FirstOrDefault((category) => category.IsSelected);

            if (selectedDefaultCategory != null)
            {
                CommandsGroup selectedDefaultCommands = selectedDefaultCategory.DataContext as CommandsGroup;
                networkTopology.ResetCommandsStates(selectedDefaultCommands);
                return;
            }

            CommandsGroup menuGroup = DeviceGroups.Items.Cast<CommandsGroup>().FirstOrDefault((group) => group.IsSelected);

            if (menuGroup == null || !menuGroup.IsVisible)
            {
                MenuAssetManagementPage.IsSelected = true;

                networkTopology.ResetCommandsStates(MenuAssetManagementPage.DataContext as CommandsGroup);
                return;
            }

            networkTopology.ResetCommandsStates(menuGroup);
        }

        private static void ShowModulesSelection()
        {
            ArchitectProject project = ArchitectApplication.Instance.ActiveProject;
            IEnumerable<PlcModule> removableModules = project.ArchitectureLevelsSegment.SelectedModularDevice.RemovableModules;

            if (removableModules.Any())
            {
                string title = Properties.Resources.ListDialog_TitleRemoveModule;
                string message = Properties.Resources.ListDialog_TextInformationRemove;

                ListDialog removeModuleDialog = new ListDialog(title, message, removableModules, true);

                if (removeModuleDialog.ShowDialog() == true)
                {
                    project.ArchitectureLevelsSegment.SelectedModularDevice.RemoveModules(removeModuleDialog.SelectedItems.Cast<PlcModule>());
                }
            }
        }


        #region Events
        private void Menu_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Grants that the focus won't be deleted from treeviews
            this.Focus();
        }

        private void TopMenuCategory_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SelectMenu(sender);
            ProjectWindow.ViewsContainer.CloseServerOption();
        }

        private void Library_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ProjectWindow.ViewsContainer.GraphicalView.InvertLibraryState();
        }

        private void ArchitectureOptions_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ProjectWindow.ViewsContainer.GraphicalView.InvertOptionsState();
        }

        private void AssetManagementOptions_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ProjectWindow.ViewsContainer.AssetManagementView.InvertOptionsState();
        }

        private void Delete_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            bool deleted = ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.RemoveSelectedDevice();

            if (deleted)
            {
                ProjectWindow.ViewsContainer.GraphicalView.CloseProperties();
            }
        }

        private void Remove_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.SelectedDevice == ArchitectureLevelDevice.Empty)
            {
                CustomMessageBox.Show(Properties.Resources.DeleteDevice_NoDeviceSelected, ArchitectApplication.Instance.ApplicationName, MessageBoxImage.Asterisk);
                return;
            }

            ShowModulesSelection();
        }

        private void Synchronize_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ProjectCommands.Instance.Synchronize();
        }

        private void Save_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ProjectCommands.Instance.Save();
        }

        private void ServerOptions_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ProjectWindow.ViewsContainer.AssetManagementView.ResetControls();
            ProjectWindow.ViewsContainer.GraphicalView.ResetControls();

            ProjectWindow.ViewsContainer.InvertServerOptionState();
        }

        private void Open_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ProjectCommands.Instance.Open();
        }

        private void New_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ProjectCommands.Instance.New();
        }

        private void UpdateProject_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.SelectedDevice.ProjectGenerator.Execute();
        }

        private void MasterTool_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.SelectedDevice.OpenProject();
        }

        private void Properties_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ProjectWindow.ViewsContainer.GraphicalView.InvertPropertiesState();
        }

        private void DtmCatalog_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (FdtFrame.Catalog == null || FdtFrame.ProjectEnvironment == null || CatalogView.Instance.SelectedView.IsLoadingRowsAsync)
            {
                return;
            }

            bool isLoading = LongOperation.Instance.IsRunning;

            if (isLoading)
            {
                CustomMessageBox.Show(string.Format(CultureInfo.CurrentCulture, Architect.Properties.FdtFrame.DtmCatalog_CannotInvertState, Architect.Properties.FdtFrame.DtmCatalog_Name, LongOperation.Instance.OperationRunning), ArchitectApplication.Instance.ApplicationName, MessageBoxImage.Asterisk);
                return;
            }

            ProjectWindow.ViewsContainer.AssetManagementView.InvertDtmCatalogState();
        }

        private void UpdateCatalog_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (FdtFrame.Catalog == null)
            {
                return;
            }

            bool isLoading = LongOperation.Instance.IsRunning;

            if (isLoading && !FdtFrame.Catalog.IsUpdateRunning)
            {
                CustomMessageBox.Show(string.Format(CultureInfo.CurrentCulture, Architect.Properties.FdtFrame.DtmCatalog_CannotRunUpdate, LongOperation.Instance.OperationRunning), ArchitectApplication.Instance.ApplicationName, MessageBoxImage.Asterisk);
                return;
            }

            if (!FdtFrame.Catalog.IsUpdateRunning && !FdtFrame.Catalog.CanUpdate)
            {
                CustomMessageBox.Show(Architect.Properties.FdtFrame.DtmCatalog_CannotRunUpdateAccessMode, ArchitectApplication.Instance.ApplicationName, MessageBoxImage.Hand);
                return;
            }

            CatalogView.Instance.SelectedView.StartStopUpdate();
        }

        private void ConnectLocal_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ConnectionManager.Instance.TryConnectLocal();
            AsyncProjectManager.UpdateContext();
        }

        private void ConnectServer_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ConnectionManager.Instance.TryConnectServer();
        }

        private void PhysicalNetwork_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ProjectWindow.ViewsContainer.SelectView(true, false, false, false, false, false);
        }

        private void LogicalNetwork_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ProjectWindow.ViewsContainer.SelectView(false, true, false, false, false, false);
        }

        private void TabularVersion_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ProjectWindow.ViewsContainer.SelectView(false, false, true, false, false, false);
        }

        private void BillOfMaterials_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ProjectWindow.ViewsContainer.SelectView(false, false, false, true, false, false);
        }

        private void NetworkTopology_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ProjectWindow.ViewsContainer.SelectView(false, false, false, false, true, false);
        }

        private void TagManagement_MouseDown(object sender, MouseButtonEventArgs e)
        {
            bool invalidCatalog = !TagManagementView.Instance.Validate();

            if(LongOperation.Instance.IsRunning | invalidCatalog)
            {
                return;
            }

            ProjectWindow.ViewsContainer.SelectView(false, false, false, false, false, true);
        }

        private void Log_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (LongOperation.Instance.IsRunning)
            {
                return;
            }

            ProjectWindow.ViewsContainer.InvertLogState();
        }

        private void License_MouseDown(object sender, MouseButtonEventArgs e)
        {
            LicenseWindow.Open();
        }

        private void OnlineHelp_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HelpCommands.ShowOnlineHelp();
        }

        private void OfflineHelp_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HelpCommands.ShowOfflineHelp();
        }
        #endregion

        private void OnMenuSelection(TopMenuCategory selection)
        {
            foreach (TopMenuCategory menu in defaultCommands)
            {
                if (!menu.Equals(selection))
                {
                    menu.IsSelected = false;
                }
            }

            NetworkTopology networkTopology = FdtFrame.ProjectEnvironment?.NetworkTopology;
            var group = selection.DataContext as CommandsGroup;

            if (networkTopology == null)
            {
                return;
            }

            networkTopology.ResetCommandsStates(group);
        }
    }
}
