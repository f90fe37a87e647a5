/*
 * Signature for handlers of the DataHandlingError event, which receive error arguments.
 */
namespace DataManagement
{
  public delegate void DataHandlingErrorEventHandler(object sender, DataHandlingErrorEventArgs e);
}
