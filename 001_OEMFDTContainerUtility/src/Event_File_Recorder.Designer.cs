namespace OEMFDTContainer.Utility {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Event_File_Recorder {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Event_File_Recorder() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("OEMFDTContainer.Utility.Event_File_Recorder", typeof(Event_File_Recorder).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The event file recorder is not recording..
        /// </summary>
        internal static string EventFileRecorder001 {
            get {
                return ResourceManager.GetString("EventFileRecorder001", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The event could not be written to the log file..
        /// </summary>
        internal static string EventFileRecorder002 {
            get {
                return ResourceManager.GetString("EventFileRecorder002", resourceCulture);
            }
        }
    }
}
