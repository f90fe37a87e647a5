namespace Architect.Enums
{
    using Architect.FrameworkExtensions.DataAnnotations;
    using Architect.Properties;

    /// <summary>
    /// Defines the project profile type.
    /// </summary>
    public enum ProjectProfileType : int
    {
        /// <summary>
        /// The single profile.
        /// </summary>
        [EnumDescription("ProjectProfile_Single", typeof(Resources))]
        Single = 0,

        /// <summary>
        /// The basic profile.
        /// </summary>
        [EnumDescription("ProjectProfile_Basic", typeof(Resources))]
        Basic = 1,

        /// <summary>
        /// The normal profile.
        /// </summary>
        [EnumDescription("ProjectProfile_Normal", typeof(Resources))]
        Normal = 2,

        /// <summary>
        /// The expert profile.
        /// </summary>
        [EnumDescription("ProjectProfile_Expert", typeof(Resources))]
        Expert = 3,

        /// <summary>
        /// The custom profile.
        /// </summary>
        [EnumDescription("ProjectProfile_Custom", typeof(Resources))]
        Custom = 4,

        /// <summary>
        /// The machine single project profile.
        /// </summary>
        [EnumDescription("ProjectProfile_MachineProfile", typeof(Resources))]
        MachineProfile = 5
    }
}
