/*
 * Holds one open view of a project: its identity, user, access mode, bulk data root path, DTM and
 * topology tables, plus the engineering data and custom attributes. The public Save methods
 * require IsLocked, store the value under its own lock, mark the record dirty and then raise the
 * change event. The InternalSet methods store values without the lock check and clear the dirty
 * flag. Dispose only raises Disposing; the owning ProjectItem handles that event to detach the
 * user or drop the record.
 */
using System;
using System.IO;
using SydaRio.FdtContainer.DbAdapter.Exceptions;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Callbacks;

namespace SydaRio.FdtContainer.DbAdapter
{
    internal class ProjectRecord2 : DBRecord2, IProjectRecord2
    {
        private readonly object _projectDataLock;
        private readonly object _customAttributesLock;
        private byte[] _projectData;
        private string _customAttributes;
        /// <summary>
        /// One flag covers both values. For example, SaveCustomAttributes followed by
        /// InternalSetEnigneeringData leaves IsDirty false.
        /// </summary>
        private bool _isDirty;


        public ProjectRecord2(ProjectIdentity projectIdentity, UserInformation userInformation, DataAccessModeEnum dataAccessMode, string bulkDataPath)
        {
            ProjectName = projectIdentity.Name;
            ProjectID = projectIdentity.Id.ToString();
            AccessMode = dataAccessMode;
            User = userInformation;
            // Must come after the ProjectID assignment, because BuildBulkDataRootPath appends
            // ProjectID.
            BulkDataRootPath = BuildBulkDataRootPath(bulkDataPath);
            DTMTable = new DTMTable2();
            TopologyTable = new TopologyTable2();
            _projectDataLock = new object();
            _customAttributesLock = new object();
            // A new record counts as dirty until an InternalSet call clears the flag.
            _isDirty = true;
        }
        public event ProjectRecord2Disposing Disposing;


        public UserInformation User
        {
            get; 
            private set;
        }

        public DataAccessModeEnum AccessMode
        {
            get;
            private set;
        }

        public string ProjectName
        {
            get;
            private set;
        }

        public string ProjectID
        {
            get;
            private set;
        }

        public string BulkDataRootPath
        {
            get;
            private set;
        }


        public IDTMTable2 DTMTable
        {
            get;
            private set;
        }


        public ITopologyTable2 TopologyTable
        {
            get;
            private set;
        }


        public void SaveEngineeringData(byte[] projectData)
        {
            if (!IsLocked)
            {
                throw new DataRecordNotLockedException(
                    DbAdapterResource.DataRecordNotLockedExceptionCouldNotSaveProjectEngineeringData);
            }

            lock (_projectDataLock)
            {
                _projectData = projectData;
                _isDirty = true;
            }
            // Raised after the lock is released, so event handlers never run while
            // _projectDataLock is held.
            RaiseDataChangedEvent();
        }


        public byte[] LoadEngineeringData()
        {
            // Returns the stored array reference itself, without taking the lock; it is null until
            // data is set.
            return _projectData;
        }


        public void SaveCustomAttributes(string xmlCustomAttributes)
        {
            if (!IsLocked)
            {
                throw new DataRecordNotLockedException(
                    DbAdapterResource.DataRecordNotLockedExceptionCouldNotSaveProjectCustomAttributes);
            }

            lock (_customAttributesLock)
            {
                _customAttributes = xmlCustomAttributes;
                _isDirty = true;
            }
            RaiseDataChangedEvent();
        }


        public string LoadCustomAttributes()
        {
            return _customAttributes;
        }


        /// <summary>
        /// Raises Disposing on every call and releases nothing itself; with no subscriber it does
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            InvokeDisposing();
        }


        public bool IsDirty()
        {
            return _isDirty;
        }


        public void DetachUser()
        {
            if (User == null)
            {
                // Detaching twice throws, because the first call already set User to null.
                throw new InvalidOperationException("The record has no user at the moment.");
            }

            User = null;
        }


        public void InternalSetEnigneeringData(byte[] data)
        {
            lock(_projectDataLock)
            {
                _projectData = data;
                _isDirty = false;
            }
        }

        
        public void InternalSetCustomAttributes(string customAttributesData)
        {
            lock (_customAttributesLock)
            {
                _customAttributes = customAttributesData;
                _isDirty = false;
            }
        }


        private void InvokeDisposing()
        {
            var handler = Disposing;
            if (handler != null)
            {
                handler(this);
            }
        }


        /// <summary>
        /// Returns null for a null, empty or relative base path; otherwise the result is the rooted
        /// base path with the ProjectID string appended as a subfolder.
        /// </summary>
        private string BuildBulkDataRootPath(string bulkDataPath)
        {
            if (string.IsNullOrEmpty(bulkDataPath))
            {
                return null;
            }
            if (!Path.IsPathRooted(bulkDataPath))
            {
                return null;
            }

            return Path.Combine(bulkDataPath, ProjectID);
        }
    }
}
