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
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Architect.TableSources.TagManagement;
using System.Diagnostics.CodeAnalysis;

namespace Architect.CustomControls
{
    public class TopMenu : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Architect.CustomControls.TopMenu MainControl;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.RowDefinition MenuSupRow;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.RowDefinition MenuFloatRow;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Grid SuperiorRow;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Architect.CustomControls.TopMenuCategory MenuProjectPage;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Architect.CustomControls.TopMenuCategory MenuAssetManagementPage;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Architect.CustomControls.TopMenuCategory MenuAutomationArchitecturePage;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Architect.CustomControls.TopMenuCategory MenuViewPage;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Architect.CustomControls.TopMenuCategory MenuTopologyPage;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Architect.CustomControls.TopMenuCategoryCollection DeviceGroups;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Architect.CustomControls.TopMenuCategory MenuHelpPage;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Grid FloatingRow;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.ColumnDefinition MenuSupColumn;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.ColumnDefinition MenuContextColumn;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Architect.CustomControls.ThreeStatesCommand ServerOptions;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Architect.CustomControls.DefaultCommand Synchronize;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Architect.CustomControls.ThreeStatesCommand NetworkTopology;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Architect.CustomControls.ThreeStatesCommand TagManagement;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Architect.CustomControls.ThreeStatesCommand DtmCatalog;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Architect.CustomControls.ThreeStatesCommand AssetManagementOptions;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Architect.CustomControls.ThreeStatesCommand PhysicalNetwork;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Architect.CustomControls.ThreeStatesCommand LogicalNetwork;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Architect.CustomControls.ThreeStatesCommand TabularVersion;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Architect.CustomControls.ThreeStatesCommand BillOfMaterials;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Architect.CustomControls.ThreeStatesCommand Library;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Architect.CustomControls.ThreeStatesCommand ArchitectureOptions;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Architect.CustomControls.ThreeStatesCommand LogControl;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Architect.CustomControls.CommandsTabCollection CommandsCollection;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Grid DeviceMenuFloatContext;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Architect.CustomControls.ContextCommand DeleteDevice;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Architect.CustomControls.ContextCommand RemoveModule;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Architect.CustomControls.ContextCommand CreateOrUpdateProject;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Architect.CustomControls.ContextCommand OpenMasterTool;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Architect.CustomControls.ThreeStatesContextCommand PropertiesGeneral;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Grid CatalogMenuFloatContext;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Architect.CustomControls.ContextCommand UpdateCatalog;
        private bool _contentLoaded;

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
                CustomMessageBox.Show(Architect.Properties.FdtFrame.DtmCatalog_CannotInvertState, ArchitectApplication.Instance.ApplicationName, MessageBoxImage.Asterisk);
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
                CustomMessageBox.Show(Architect.Properties.FdtFrame.DtmCatalog_CannotRunUpdate, ArchitectApplication.Instance.ApplicationName, MessageBoxImage.Asterisk);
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

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Cyrenia;component/customcontrols/menu/topmenu.xaml", System.UriKind.Relative);

            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler)
        {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.MainControl = ((Architect.CustomControls.TopMenu)(target));
                    this.MainControl.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.Menu_MouseDown);
                    return;
                case 2:
                    this.MenuSupRow = ((System.Windows.Controls.RowDefinition)(target));
                    return;
                case 3:
                    this.MenuFloatRow = ((System.Windows.Controls.RowDefinition)(target));
                    return;
                case 4:
                    this.SuperiorRow = ((System.Windows.Controls.Grid)(target));
                    return;
                case 5:
                    this.MenuProjectPage = ((Architect.CustomControls.TopMenuCategory)(target));
                    return;
                case 6:
                    this.MenuAssetManagementPage = ((Architect.CustomControls.TopMenuCategory)(target));
                    return;
                case 7:
                    this.MenuAutomationArchitecturePage = ((Architect.CustomControls.TopMenuCategory)(target));
                    return;
                case 8:
                    this.MenuViewPage = ((Architect.CustomControls.TopMenuCategory)(target));
                    return;
                case 9:
                    this.MenuTopologyPage = ((Architect.CustomControls.TopMenuCategory)(target));
                    return;
                case 10:
                    this.DeviceGroups = ((Architect.CustomControls.TopMenuCategoryCollection)(target));
                    return;
                case 11:
                    this.MenuHelpPage = ((Architect.CustomControls.TopMenuCategory)(target));
                    return;
                case 12:
                    this.FloatingRow = ((System.Windows.Controls.Grid)(target));
                    return;
                case 13:
                    this.MenuSupColumn = ((System.Windows.Controls.ColumnDefinition)(target));
                    return;
                case 14:
                    this.MenuContextColumn = ((System.Windows.Controls.ColumnDefinition)(target));
                    return;
                case 15:
                    this.ServerOptions = ((Architect.CustomControls.ThreeStatesCommand)(target));
                    return;
                case 16:
                    this.Synchronize = ((Architect.CustomControls.DefaultCommand)(target));
                    return;
                case 17:
                    this.NetworkTopology = ((Architect.CustomControls.ThreeStatesCommand)(target));
                    return;
                case 18:
                    this.TagManagement = ((Architect.CustomControls.ThreeStatesCommand)(target));
                    return;
                case 19:
                    this.DtmCatalog = ((Architect.CustomControls.ThreeStatesCommand)(target));
                    return;
                case 20:
                    this.AssetManagementOptions = ((Architect.CustomControls.ThreeStatesCommand)(target));
                    return;
                case 21:
                    this.PhysicalNetwork = ((Architect.CustomControls.ThreeStatesCommand)(target));
                    return;
                case 22:
                    this.LogicalNetwork = ((Architect.CustomControls.ThreeStatesCommand)(target));
                    return;
                case 23:
                    this.TabularVersion = ((Architect.CustomControls.ThreeStatesCommand)(target));
                    return;
                case 24:
                    this.BillOfMaterials = ((Architect.CustomControls.ThreeStatesCommand)(target));
                    return;
                case 25:
                    this.Library = ((Architect.CustomControls.ThreeStatesCommand)(target));
                    return;
                case 26:
                    this.ArchitectureOptions = ((Architect.CustomControls.ThreeStatesCommand)(target));
                    return;
                case 27:
                    this.LogControl = ((Architect.CustomControls.ThreeStatesCommand)(target));
                    return;
                case 28:
                    this.CommandsCollection = ((Architect.CustomControls.CommandsTabCollection)(target));
                    return;
                case 29:
                    this.DeviceMenuFloatContext = ((System.Windows.Controls.Grid)(target));
                    return;
                case 30:
                    this.DeleteDevice = ((Architect.CustomControls.ContextCommand)(target));
                    return;
                case 31:
                    this.RemoveModule = ((Architect.CustomControls.ContextCommand)(target));
                    return;
                case 32:
                    this.CreateOrUpdateProject = ((Architect.CustomControls.ContextCommand)(target));
                    return;
                case 33:
                    this.OpenMasterTool = ((Architect.CustomControls.ContextCommand)(target));
                    return;
                case 34:
                    this.PropertiesGeneral = ((Architect.CustomControls.ThreeStatesContextCommand)(target));
                    return;
                case 35:
                    this.CatalogMenuFloatContext = ((System.Windows.Controls.Grid)(target));
                    return;
                case 36:
                    this.UpdateCatalog = ((Architect.CustomControls.ContextCommand)(target));
                    return;
            }
            this._contentLoaded = true;
        }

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
