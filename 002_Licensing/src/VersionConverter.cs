using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Reflection;

namespace Licensing
{
    /// <summary>
    /// Turns a System.Version into display text by reading Build as a packed stage and revision:
    /// Build divided by 100 gives the DevelopmentStage and Build modulo 100 the revision.
    /// FullVersionText adds the stage's Display name and the revision after the Major.Minor text.
    /// </summary>
    internal static class VersionConverter
    {
        private const string HotfixSuffix = "Hotfix";

        internal static string FullVersionText(System.Version version)
        {
            // The version is in the form: {Major}.{Minor:00} {Stage} {Revision}
            string mainPart = MainVersionToText(version);

            // version.ToString() doesn't work because it removes leading zeros in the Minor part of the version
            DevelopmentStage stage = VersionToStage(version);
            // Looks up the enum field so its DisplayAttribute name can be shown; a value with no
            // named field, or a field without the attribute, leaves stageDisplay null.
            FieldInfo stageField = typeof(DevelopmentStage).GetField(stage.ToString());
            DisplayAttribute stageAttribute = stageField == null ? null : (DisplayAttribute)Attribute.GetCustomAttribute(stageField, typeof(DisplayAttribute));
            string stageDisplay = stageAttribute?.Name;
            int revision = VersionToRevision(version);

            // Without a display name, a nonzero revision is shown as a hotfix and a zero revision
            // returns only Major.Minor.
            if (string.IsNullOrEmpty(stageDisplay))
            {
                if (revision > 0)
                {
                    // It is a Hotfix
                    stageDisplay = HotfixSuffix;
                }
                else
                {
                    return mainPart;
                }
            }

            return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", mainPart, stageDisplay, revision);
        }

        internal static string MainVersionToText(System.Version version)
        {
            // Main version part is in the form {Major}.{Minor:00}
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1:00}", version.Major, version.Minor);
        }

        internal static DevelopmentStage VersionToStage(System.Version version)
        {
            // Example: Build 205 gives stage value 2 and revision 5, so 3.4.205 reads "3.04 <stage
            // name> 5". A two-part Version has Build -1, giving stage 0 and revision -1.
            return (DevelopmentStage)(version.Build / 100);
        }

        internal static int VersionToRevision(System.Version version)
        {
            return version.Build % 100;
        }
    }
}
