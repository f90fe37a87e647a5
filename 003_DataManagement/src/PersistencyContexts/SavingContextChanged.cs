/*
 * Signature for handlers that are notified when the saving context changes.
 */
namespace DataManagement.PersistencyContexts
{
  public delegate void SavingContextChangedEventHandler(object sender, SavingContextChangedEventArgs e);
}
