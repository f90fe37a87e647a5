using System.Collections.Generic;
using System.Collections.ObjectModel;
using Architect.FrameworkExtensions;

namespace Architect.BaseObjects.Options
{
    /// <summary>
    /// The options of one group, shown in the options panel of its application context.
    /// </summary>
    public class ApplicationOptionsGroup
    {
        public ApplicationOptionsGroup(OptionsGroup group, ApplicationContext context, IEnumerable<ApplicationOption> options)
        {
            Group = group;
            Context = context;
            Options = new ReadOnlyCollection<ApplicationOption>(new List<ApplicationOption>(options));
        }

        public OptionsGroup Group { get; }

        public ApplicationContext Context { get; }

        /// <summary>Gets the group's display name.</summary>
        public string Name => Group.Description();

        public ReadOnlyCollection<ApplicationOption> Options { get; }
    }
}
