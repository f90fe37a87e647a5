namespace Licensing
{
    /// <summary>
    /// Event triggered when a license error occurs.
    /// </summary>
    /// <param name="sender">Object originating the event.</param>
    /// <param name="e">The license error that occurred.</param>
    public delegate void LicenseErrorEventHandler(object sender, LicenseErrorEventArgs e);
}
