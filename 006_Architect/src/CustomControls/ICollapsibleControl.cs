namespace Architect.CustomControls
{
    /// <summary>
    /// A view of the project window that the views container shows and hides.
    /// </summary>
    public interface ICollapsibleControl
    {
        void Show();

        void Hide();
    }
}
