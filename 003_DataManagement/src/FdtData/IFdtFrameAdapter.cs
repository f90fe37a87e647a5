/*
 * Extends IDBAdapter2 with existence check, save and release of data keyed by a project identifier
 * string.
 */
using OEMFDTContainer.Runtime.Callbacks;

namespace DataManagement.FdtData
{
  public interface IFdtFrameAdapter : IDBAdapter2
  {
    bool Exists(string projectIdentifier);
    void Save(string projectIdentifier);
    void Release(string projectIdentifier);
  }
}
