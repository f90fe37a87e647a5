using System;
using System.Collections.Generic;
using Architect.Enums;
using Architect.FrameworkExtensions;

namespace Architect.BaseObjects
{
    /// <summary>
    /// Represents project profiles by pairing profile types with their names and descriptions.
    /// </summary>
    public class ProjectProfile
    {
        /// <summary>
        /// Provides an enumeration with project profiles and their descriptions.
        /// </summary>
        public static IEnumerable<ProjectProfile> AllProfiles
        {
            // A new instance is created on each enumeration, one per enum value, in declaration
            // order.
            get
            {
                foreach (ProjectProfileType profile in Enum.GetValues(typeof(ProjectProfileType)))
                {
                    yield return new ProjectProfile() { ProfileType = profile, ProfileDescription = profile.Description() };
                }
            }
        }

        /// <summary>
        /// Gets a profile with redundant hardware settings by default.
        /// </summary>
        public static ProjectProfile RedundantProfile
        {
            get
            {
                // Returns the Single profile type, whatever the property name implies.
                var profileType = ProjectProfileType.Single;
                return new ProjectProfile() { ProfileType = profileType, ProfileDescription = profileType.Description() };
            }
        }

        /// <summary>
        /// Gets or sets the profile type.
        /// </summary>
        public ProjectProfileType ProfileType { get; set; }

        /// <summary>
        /// Gets or sets the profile description.
        /// </summary>
        public string ProfileDescription { get; set; }
    }
}
