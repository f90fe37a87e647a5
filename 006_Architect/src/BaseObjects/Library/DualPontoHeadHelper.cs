/*
 * Name and description helpers for the dual Profibus head: names get a "/v.1" or "/v.5" suffix for
 * the non-redundant and redundant variants, and a device counts as dual when its name ends in
 * PO5063.
 */
using System;
using System.Text.RegularExpressions;

namespace Architect.BaseObjects.Library
{
    public static class DualPontoHeadHelper
    {
        public const String PO5063NamePattern = @"PO5063$";
        const String NonRedundantNameAppendix = "/v.1";
        const String RedundantNameAppendix = "/v.5";
        const String DescriptionPattern = "Head";
        const String RedundantDescriptionToInsert = "Redundant ";

        public static String GetNonRedundantName(String profibusPontoHeadName) => profibusPontoHeadName + NonRedundantNameAppendix;

        public static String GetRedundantName(String profibusPontoHeadName) => profibusPontoHeadName + RedundantNameAppendix;

        public static Boolean IsDualProfibusPontoDevice(String profibusPontoHeadName) => Regex.IsMatch(profibusPontoHeadName, PO5063NamePattern);

        /// <summary>
        /// Inserts "Redundant " before the first "Head" in the current-culture text, so "Profibus
        /// Head" becomes "Profibus Redundant Head", and stores that same text in both the "en" and
        /// "pt" tables; a description without "Head" is left untouched.
        /// </summary>
        public static void UpdateDualPontoHeadDescription(HardwareBase libraryDevice)
        {
            var sourceDescriptionValue = libraryDevice.Description.LocalizedValue;

            var match = Regex.Match(sourceDescriptionValue, DescriptionPattern);

            var index = match.Index;

            if (match.Success)
            {
                var updatedDescription = sourceDescriptionValue.Insert(index, RedundantDescriptionToInsert);

                libraryDevice.Description.OverrideLocalizedValues("en", updatedDescription);

                libraryDevice.Description.OverrideLocalizedValues("pt", updatedDescription);
            }
        }
    }
}
