/*
 * Pairs a project name with a GUID, generating a new GUID when none is given.
 */
using System;

namespace SydaRio.FdtContainer.DbAdapter
{
    internal class ProjectIdentity
    {
        public ProjectIdentity(string name, Guid id)
        {
            Name = name;
            Id = id;
        }

        /// <summary>
        /// Each call gets a new random Id, so two identities built from the same name differ.
        /// </summary>
        public ProjectIdentity(string name)
        {
            Name = name;
            Id = Guid.NewGuid();
        }

        public string Name { get; private set; }

        public Guid Id { get; private set; }
    }
}
