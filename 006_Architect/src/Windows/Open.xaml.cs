/*
 * Dialog for picking a project. Double-clicking a list entry opens it asynchronously, and when
 * OpenAsync invokes its callback the dialog closes with DialogResult true. The template's
 * BackButton closes it with false.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Architect.Windows
{
  public partial class Open : Window
  {
    public Open(Window parentWindow)
    {
      Owner = parentWindow;
      this.InitializeComponent();
    }

    public override void OnApplyTemplate()
    {
      var closeButton = this.GetTemplateChild("BackButton") as Button;
      if (closeButton != null)
        closeButton.Click += Close_Click;

      base.OnApplyTemplate();
    }

    private void ProjectList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      // The callback is moved onto the UI thread because DialogResult and Close must run on the
      // window's own thread.
      AsyncProjectManager.OpenAsync(ProjectList.SelectedValue, () =>
        AsyncProvider.RunInUIThread(() =>
        {
          DialogResult = true;
          Close();
        }));
    }

    private void Close_Click(object sender, RoutedEventArgs e)
    {
      DialogResult = false;
      Close();
    }
  }
}
