/*
 * Immutable pair of a project id and a name, both set only in the constructor.
 */
using System;

namespace DataManagement.Server
{
    public class ProjectItem
    {
        public ProjectItem(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        public Guid Id { get; }

        public string Name { get; }
    }
}
