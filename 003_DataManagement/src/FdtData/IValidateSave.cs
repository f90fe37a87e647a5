/*
 * Lets an object report whether a full save is needed and have that flag set.
 */
namespace DataManagement.FdtData
{
  internal interface IValidateSave
  {
    bool IsFullSaveRequired { get; }

    void SetSaveRequired(bool isSaveRequired);
  }
}
