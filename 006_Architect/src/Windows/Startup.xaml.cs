/*
 * Startup window with three ways into a project: double-clicking a recent project, creating a new
 * one, or opening one through the Open dialog. Each success path ends in OnSuccess, which closes
 * this window with DialogResult true. On load it runs the fresh-installation licensing check and
 * the catalog update check.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Architect.Windows
{
  public partial class Startup : Window
  {
    public Startup()
    {
      InitializeComponent();
    }

    private void RecentProjects_MouseDoubleClick(
      object sender, MouseButtonEventArgs e)
    {
      AsyncProjectManager.OpenAsync(
        RecentProjects.SelectedValue,
        OnSuccess);
    }

    private void NewProject_Click(
      object sender, RoutedEventArgs e)
    {
      if (new CreateProjectWindow(this).ShowDialog().GetValueOrDefault())
        OnSuccess();
    }

    private void OpenProject_Click(
      object sender, RoutedEventArgs e)
    {
      var openScreen = new Open(this);

      if (openScreen.ShowDialog().GetValueOrDefault())
        OnSuccess();
    }

    /// <summary>
    /// Wrapped in RunInUIThread so the same method can serve as the OpenAsync callback and also be
    /// called directly from the dialog handlers.
    /// </summary>
    private void OnSuccess()
    {
      AsyncProvider.RunInUIThread(
        () =>
      {
        DialogResult = true;
        Close();
      });
    }

    private void UpdateLicense_Click(
      object sender, RoutedEventArgs e)
    {
      LicenseWindow.Open();
    }

    private void StartupScreen_Loaded(
      object sender, RoutedEventArgs e)
    {
      ArchitectLicensing.ValidateOnFreshInstallation();
      FdtFrame.ValidateCatalogUpdates();
    }
  }
}
