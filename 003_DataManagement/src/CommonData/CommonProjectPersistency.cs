/*
 * Wraps a CommonProjectRecord as IPersistData so a saving context can load it from, and save it
 * to, the project repository; RestoreData does nothing here.
 */
namespace DataManagement.CommonData
{
    using System;

    using PersistencyContexts;

    internal class CommonProjectPersistency : IPersistData<CommonProjectRecord>
    {
        private CommonProjectRecord commonDataRecord;

        /// <summary>
        /// Leaves the record null, so every member except ObjectName needs one of the other
        /// constructors first.
        /// </summary>
        public CommonProjectPersistency()
        {
        }

        internal CommonProjectPersistency(
            Guid projectId,
            DatabaseRepositories repositories)
        {
            this.commonDataRecord = new CommonProjectRecord(projectId);
            this.commonDataRecord.SetServerContext(repositories);
        }

        internal CommonProjectPersistency(
            Guid projectId,
            string projectName,
            DatabaseRepositories repositories)
        {
            this.commonDataRecord = new CommonProjectRecord(projectId, projectName);
            this.commonDataRecord.SetServerContext(repositories);
        }

        public string ObjectName => "CommonData";

        public void RestoreData()
        {
        }

        public void LoadServer()
        {
            this.commonDataRecord.Load();
        }

        public bool SaveServer()
        {
            return this.commonDataRecord.Save();
        }

        public void SetData(CommonProjectRecord commonDataFromFile)
        {
            // Takes only the id from the file record and keeps the name already held. For example,
            // a file record with id A and name X, over a held name Y, yields id A with name Y.
            Guid projectId = commonDataFromFile.GetId();
            string projectName = this.commonDataRecord.GetName();

            this.commonDataRecord = new CommonProjectRecord(projectId, projectName);
        }

        public CommonProjectRecord GetData()
        {
            return this.commonDataRecord;
        }
    }
}
