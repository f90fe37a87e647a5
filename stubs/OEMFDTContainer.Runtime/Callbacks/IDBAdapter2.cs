// Stand-in for the FDT container runtime (OEMFDTContainer.Runtime): the database adapter callback
// family. The project implements these interfaces and the runtime keeps its projects, DTMs,
// topology and catalogue through them. Only the members the project uses.
using System;
using System.Collections.ObjectModel;
using System.Drawing;

namespace OEMFDTContainer.Runtime.Callbacks
{
    public interface IDBAdapter2
    {
        IDTMCatalogRecord2 GetDtmCatalogRecord();

        IProjectRecord2 CreateNewProjectRecord(string projectName, UserInformation userInformation);

        /// <summary>
        /// Returns null when the project cannot be had in the requested mode; competitiveUser then
        /// names those who hold it.
        /// </summary>
        IProjectRecord2 GetProjectRecord(string projectName, UserInformation userInformation, DataAccessModeEnum dataAccessMode, out UserInformation[] competitiveUser);

        void DeleteProjectRecord(string projectName);
    }

    /// <summary>
    /// The events of a record, which the record raises through the On methods. Nothing here
    /// listens to a record, so raising one reaches no one.
    /// </summary>
    public class DBRecordEvents2
    {
        public void OnLocked(object sender, UserInformation userInformation)
        {
        }

        public void OnUnlocked(object sender, UserInformation userInformation)
        {
        }

        public void OnDataChanged(object sender, UserInformation userInformation, string changedData, string changeInfo)
        {
        }
    }

    public interface IDBRecord2
    {
        bool IsLocked { get; }

        bool Lock(UserInformation userInformation, out UserInformation lockedByUser);

        void Unlock();
    }

    /// <summary>
    /// A record holding engineering data and custom attributes; writing needs the record locked.
    /// </summary>
    public interface IEngineeringDataRecord2 : IDBRecord2
    {
        void SaveEngineeringData(byte[] engineeringData);

        byte[] LoadEngineeringData();

        void SaveCustomAttributes(string customAttributes);

        string LoadCustomAttributes();
    }

    public interface IProjectRecord2 : IEngineeringDataRecord2, IDisposable
    {
        string ProjectName { get; }

        string ProjectID { get; }

        IDTMTable2 DTMTable { get; }

        ITopologyTable2 TopologyTable { get; }
    }

    public interface IDTMTable2
    {
        IDTMRecord2 this[string dtmId] { get; }

        IDTMRecord2 this[int index] { get; }

        IDTMRecord2 Add(string dtmId);

        void RemoveDTM(string dtmId);

        int Count();
    }

    public interface IDTMRecord2 : IEngineeringDataRecord2
    {
        string DTMID { get; }

        IDTMInstanceData InstanceData { get; }
    }

    public interface IDTMInstanceData : IDBRecord2
    {
        Guid FormatId { get; set; }

        IDTMInstanceDataRecord this[string key] { get; }

        IDTMInstanceDataRecord this[int index] { get; }

        IDTMInstanceDataRecord AddRecord(string key);

        void RemoveRecord(string key);

        int Count();
    }

    public interface IDTMInstanceDataRecord
    {
        string Key { get; }

        string Descriptor { get; set; }

        byte[] ReadData();

        void WriteData(byte[] data);
    }

    public interface ITopologyTable2
    {
        ITopologyRecord2 this[string nodeId] { get; }

        ITopologyRecord2 this[int index] { get; }

        ITopologyRecord2 Add(string nodeId);

        void Remove(string nodeId);

        int Count();
    }

    public interface ITopologyRecord2 : IEngineeringDataRecord2
    {
        string NodeID { get; }
    }

    /// <summary>
    /// The DTM catalogue as XML text, with the icons of its device types.
    /// </summary>
    public interface IDTMCatalogRecord2 : IDBRecord2, IDisposable
    {
        string Load();

        void Save(string content);

        ReadOnlyCollection<DTMCatalogIcon> LoadIcons();

        void SaveIcons(ReadOnlyCollection<DTMCatalogIcon> icons);

        void ClearAllIcons();
    }

    public interface IDtmCatalogRecord3 : IDTMCatalogRecord2
    {
        void SaveBitmaps(ReadOnlyCollection<DtmCatalogBitmap> bitmaps);

        void ClearAllBitmaps();

        ReadOnlyCollection<FdtImageId> LoadBitmapInfo();

        Bitmap LoadBitmap(FdtImageId bitmapId);
    }

    /// <summary>
    /// Stream access to the catalogue, which the adapters' catalogue records offer.
    /// </summary>
    public interface IDtmCatalogRecordStream
    {
    }
}
