using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Architect.Dialogs;
using Architect.Properties;

using Architect.FrameworkExtensions;
using Licensing;

namespace Architect
{
    /// <summary> Builds a valid application's version from the executable's <see cref="AssemblyInformationalVersionAttribute"/>. </summary>
    public class ApplicationVersion
    {
        #region Properties
        /// <summary> The Major part of the application version. </summary>
        public Int32 MajorVersion { get; set; }

        /// <summary> The Minor part of the application version. </summary>
        public Int32 MinorVersion { get; set; }

        /// <summary> The application's <see cref="DevelopmentStage"/>: Alpha, Beta, Release or Candidate. </summary>
        public DevelopmentStage DevelopmentStage { get; set; }

        /// <summary> The application's <see cref="DevelopmentStage"/>'s version part. </summary>
        public Int32 DevelopmentStageVersion { get; set; }
        #endregion

        #region Behaviors
        /// <summary> Validates the application version from the executable's <see cref="AssemblyInformationalVersionAttribute"/> based on the following format:
        /// [Major].[Minor].[DevelopmentStageVersion].[Revision] where valid <see cref="DevelopmentStage"/>s are Alpha, Beta, Release or Candidate. </summary>
        /// <returns> True if the current application version is catalogued as valid; otherwise, false. </returns>
        public Boolean Validate()
        {
            // Verify the application version format
            String[] applicationVersionParts = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion.Split('.');
            // ProductVersion must split into exactly four dot-separated parts; three or five parts
            // fail here before any property is assigned.
            if (applicationVersionParts.Length != 4)
            {
                return false;
            }

            // The third version part should have 3 characters: 1st character for the development stage and 2 characters for the development stage version
            if (applicationVersionParts[2].Length != 3)
            {
                return false;
            }

            // Verify the Development Stage (Alpha, Beta, Release or Candidate) and its version from the third version part
            if (!Enum.TryParse(applicationVersionParts[2].Substring(0, 1), out DevelopmentStage developmentStage))
            {
                return false;
            }

            // DevelopmentStage is assigned before the zero-version check below, so a false result
            // can still leave this property changed.
            DevelopmentStage = developmentStage;
            // The length check above guarantees exactly two characters, so a third part ending in
            // "07" gives stage version 7. Non-digit characters throw FormatException here instead
            // of returning false.
            DevelopmentStageVersion = Int32.Parse(applicationVersionParts[2].Substring(1, 2), provider: CultureInfo.InvariantCulture);
            // Only Release may carry stage version 00; every other stage needs 01 to 99.
            if (DevelopmentStage != DevelopmentStage.Release && DevelopmentStageVersion == 0)
            {
                return false;
            }

            // Verify the Major and Minor version from the first and second version parts
            MajorVersion = Int32.Parse(applicationVersionParts[0], provider: CultureInfo.InvariantCulture);
            MinorVersion = Int32.Parse(applicationVersionParts[1], provider: CultureInfo.InvariantCulture);

            return true;
        }

        /// <summary> Retrieves the string representation of the application's version, this format being "[Version] [Major].[Minor] [DevelopmentStage] [DevelopmentVersion]".
        /// If this application version's validation fails, an error message is displayed. </summary>
        /// <returns> A <see cref="String"/> representing the applications's version. </returns>
        public override String ToString()
        {
            // Validate re-reads the file version on every call, and each failing call shows its
            // own message box.
            if (!Validate())
            {
                CustomMessageBox.Show(messageBoxText: Resources.ApplicationVersion_FailedToRetrieveVersion, ArchitectApplication.Instance.ApplicationName);
                return Resources.ApplicationVersion_VersionNotFound;
            }

            // Release adds no suffix. Any other stage appends its display name and a two-digit
            // version, so stage version 7 becomes " <name> 07".
            String developmentStagePart = DevelopmentStage == DevelopmentStage.Release ? String.Empty : String.Format(CultureInfo.InvariantCulture, " {0} {1:00}", DevelopmentStage.DisplayName(), DevelopmentStageVersion);
            // Minor is padded to two digits: Major 3 and Minor 5 give "<Version> 3.05".
            return String.Format(CultureInfo.CurrentCulture, "{0} {1}.{2:00}{3}", Resources.Shared_Version, MajorVersion, MinorVersion, developmentStagePart);
        }
        #endregion
    }
}
