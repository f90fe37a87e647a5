using System;
using System.Diagnostics;
using System.Reflection;

namespace Licensing
{
    public class LicenseVersion
    {
        public LicenseVersion(System.Version version)
        {
            Version = version;
        }

        /// <summary>
        /// Reads the file version of the executing assembly on every call, so no caching is
        /// involved.
        /// </summary>
        public static LicenseVersion Current
        {
            get
            {
                // This method allow us to get the assembly version without depending on GlobalSettings,
                // so that it still works if we put this code in a reusable library.
                string assemblyName = new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath;
                // FileVersion must parse as a System.Version or the constructor below throws.
                string version = FileVersionInfo.GetVersionInfo(assemblyName).FileVersion;

                return new LicenseVersion(new System.Version(version));
            }
        }

        public string Text
        {
            get { return VersionConverter.MainVersionToText(Version); }
        }

        public System.Version Version
        {
            get;
        }

        public DevelopmentStage Stage
        {
            get { return VersionConverter.VersionToStage(Version); }
        }
    }
}
