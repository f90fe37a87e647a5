namespace Architect.BaseObjects.Library
{
    /// <summary>
    /// Class representing a group of devices grouped by library category.
    /// Used to simplify the definition of device libraries, for which devices are organized by categories. 
    /// </summary>
    public class LibraryDevicesGroup
    {
        /// <summary>
        /// Parameterless constructor leaves Category and Devices null, since their setters are
        /// private and no other code here assigns them; any caller reading them must allow for null
        /// on an instance built this way.
        /// </summary>
        public LibraryDevicesGroup() { }
        /// <summary>
        /// Main constructor for LibraryDevicesGroup.
        /// </summary>
        /// <param name="category"> Library category. Must be a non-null value. </param>
        /// <param name="devices"> Devices associated to that library category. Must be a non-null value. </param>
        public LibraryDevicesGroup(string category, System.Collections.Generic.ICollection<Device> devices)
        {
            // The non-null requirement in the documentation is not checked here; a null category
            // or device collection is stored as given.
            Category = category;
            // The collection reference is stored directly, so later additions or removals by the
            // caller are visible through Devices.
            Devices = devices;
        }

        /// <summary>
        /// Library category of the devices to be added to the user library
        /// (read-only) 
        /// </summary>
        public string Category { get; private set; }

        /// <summary>
        /// Devices to be added to the user library
        /// (read-only) 
        /// </summary>
        public System.Collections.Generic.ICollection<Device> Devices { get; private set; }
    }

    /// <summary>
    /// Static class containing the list of categories available in the user library.
    /// </summary>
    public static class LibraryCategories
    {
        /// <summary>
        /// Reserved identifier for the Controls category. Mandatory to define Processors.
        /// </summary>
        public const string ControlCategoryIdentifier = "Control";

        /// <summary>
        /// Reserved identifier for the IO Modules category. Mandatory to define Ports and their Expansions.
        /// </summary>
        public const string IOCategoryIdentifier = "IO";
        /// <summary>
        /// Reserved identifier for the Modules category. Used by the filtering functions of the tool. Encloses all Modules that are not IO Modules.
        /// </summary>
        public const string ModuleCategoryIdentifier = "Module";
        /// <summary>
        /// Reserved identifier for the Remote category. Mandatory to define Supervisory Communication Cards.
        /// </summary>
        public const string RemoteCategoryIdentifier = "Remote";
        /// <summary>
        /// Reserved identifier for the Supervisory category. Mandatory to define Supervisory Devices.
        /// </summary>
        public const string SupervisoryCategoryIdentifier = "Supervisory";

        #region GridView Categories
        /// <summary>
        /// These names are read from the resource file on every access rather than cached, so they
        /// follow the current UI culture at the time of the call.
        /// </summary>
        public static string ControllersNextoCategoryName => global::Architect.Properties.Resources.Controllers_NextoCategory;
        public static string ControllersXtormCategoryName => global::Architect.Properties.Resources.Controllers_XtormCategory;
        public static string ControllersGenericCategoryName => global::Architect.Properties.Resources.Controllers_GenericCategory;

        /// <summary>
        /// Display names are separate from the reserved identifiers above; comparing a device
        /// category against these localised strings would give different results per language.
        /// </summary>
        public static string ModulesNextoCategoryName => global::Architect.Properties.Resources.Modules_NextoCategory;
        public static string ModulesXtormCategoryName => global::Architect.Properties.Resources.Modules_XtormCategory;
        public static string ModulesGenericCategoryName => global::Architect.Properties.Resources.Modules_GenericCategory;

        /// <summary>
        /// The IO group has a Ponto entry that the controller and module groups lack.
        /// </summary>
        public static string IOModulesNextoCategoryName => global::Architect.Properties.Resources.IOModules_NextoCategory;
        public static string IOModulesPontoCategoryName => global::Architect.Properties.Resources.IOModules_PontoCategory;
        public static string IOModulesXtormCategoryName => global::Architect.Properties.Resources.IOModules_XtormCategory;
        public static string IOModulesGenericCategoryName => global::Architect.Properties.Resources.IOModules_GenericCategory;

        public static string RemoteNextoCategoryName => global::Architect.Properties.Resources.Remote_NextoCategory;
        public static string RemotePontoCategoryName => global::Architect.Properties.Resources.Remote_PontoCategory;
        public static string RemoteXtormCategoryName => global::Architect.Properties.Resources.Remote_XtormCategory;
        public static string RemoteGenericCategoryName => global::Architect.Properties.Resources.Remote_GenericCategory;

        /// <summary>
        /// The supervisory group has a plain category name plus a generic one instead of per-family
        /// names.
        /// </summary>
        public static string SupervisoryCategoryName => global::Architect.Properties.Resources.Supervisory_Category;
        public static string SupervisoryGenericCategoryName => global::Architect.Properties.Resources.Supervisory_GenericCategory;
        #endregion
    }
}
