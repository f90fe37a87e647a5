/*
 * Loads and saves a project's architecture data of type T by wrapping it in an
 * ArchitecturePersistency built over the current repositories and handing it to the current saving
 * context. After each call it checks the context for error details and, when there are any, raises
 * DataHandlingError.
 */
using DataManagement.PersistencyContexts;
using System;

namespace DataManagement.AutomationData
{
  public class ArchitectureAdapter<T>
  {
    private readonly ConnectionContext connectionContext;

    public ArchitectureAdapter()
    {
      // The connection context is captured once, while repositories and the saving context are
      // fetched anew on every load or save.
      connectionContext = ConnectionContext.GetCurrent();
    }

    public event DataHandlingErrorEventHandler DataHandlingError;

    public T LoadObject(Guid projectId, ConnectionStrategy connection)
    {
      DatabaseRepositories repositories = connectionContext.GetCurrentRepositories();
      ArchitecturePersistency<T> persistency = new ArchitecturePersistency<T>(projectId, repositories);

      ISavingContext context = connectionContext.GetCurrentContext();
      T tempObject = context.LoadObject<ArchitecturePersistency<T>, T>(projectId, persistency);

      // The loaded object is returned even when an error was reported, so callers see failures
      // through DataHandlingError.
      ReportErrors(context, connection);

      return tempObject;
    }

    public bool SaveObject(Guid projectId, T architectureData)
    {
      DatabaseRepositories repositories = connectionContext.GetCurrentRepositories();
      ArchitecturePersistency<T> persistency = new ArchitecturePersistency<T>(projectId, repositories, architectureData);

      ISavingContext context = connectionContext.GetCurrentContext();
      bool result = context.SaveObject<ArchitecturePersistency<T>, T>(projectId, persistency);

      ReportErrors(context, connectionContext.Connection);

      return result;
    }

    private void ReportErrors(ISavingContext context, ConnectionStrategy connection)
    {
      // Only non-empty ErrorDetails trigger the event, so an ErrorMessage alone is not reported.
      if (!string.IsNullOrEmpty(context.ErrorDetails))
      {
        DataHandlingError?.Invoke(this, new DataHandlingErrorEventArgs(context.ErrorMessage, context.ErrorDetails, connection));
      }
    }
  }
}
