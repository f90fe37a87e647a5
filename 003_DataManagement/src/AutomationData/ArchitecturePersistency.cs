/*
 * Adapts one project's architecture data of any type T to the IPersistData contract, so a saving
 * context can move it between memory and the server. The held value comes from the constructor or
 * SetData and is read with GetData. LoadServer replaces it with what the ArchitectureRecord loads,
 * and SaveServer writes it back; RestoreData does nothing here.
 */
namespace DataManagement.AutomationData
{
    using System;

    using DataManagement.PersistencyContexts;

    internal class ArchitecturePersistency<T> : IPersistData<T>
    {
        private readonly ArchitectureRecord architectureRecord;
        private T architectureData;

        /// <summary>
        /// Leaves the record null, so LoadServer and SaveServer need one of the other constructors
        /// first.
        /// </summary>
        public ArchitecturePersistency()
        {
        }

        internal ArchitecturePersistency(Guid projectId, DatabaseRepositories repositories)
        {
            this.architectureRecord = new ArchitectureRecord(projectId);
            this.architectureRecord.SetServerContext(repositories);
        }

        internal ArchitecturePersistency(
            Guid projectId,
            DatabaseRepositories repositories,
            T architectureData)
        {
            this.architectureData = architectureData;
            this.architectureRecord = new ArchitectureRecord(projectId);
            this.architectureRecord.SetServerContext(repositories);
        }

        public string ObjectName => "AutomationData";

        public void RestoreData()
        {
        }

        public void LoadServer()
        {
            this.architectureData = this.architectureRecord.Load<T>();
        }

        public bool SaveServer()
        {
            return this.architectureRecord.Save(this.architectureData);
        }

        public void SetData(T architectureData)
        {
            this.architectureData = architectureData;
        }

        public T GetData()
        {
            return this.architectureData;
        }
    }
}
