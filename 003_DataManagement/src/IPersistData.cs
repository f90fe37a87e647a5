/*
 * Adapter that moves one object of type T to and from the server, named by ObjectName.
 */
using DataManagement.Server;

namespace DataManagement
{
  internal interface IPersistData<T>
  {
    string ObjectName { get; }

    void RestoreData();
    void LoadServer();
    bool SaveServer();
    void SetData(T objectRecord);
    T GetData();
  }
}
