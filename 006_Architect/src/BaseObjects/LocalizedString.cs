/*
 * Text that can be shown in several languages: it stores a lookup key, a default text and a device
 * name, and reads the translated text from the per-device language tables in
 * LibraryWorker.LanguagesByDevice. Reading tries the current culture, then its bare language, then
 * English, and counts a language only if it holds the key. OverrideLocalizedValues writes into
 * that shared table, so every instance with the same device and key sees the new text.
 */
using Architect.BaseObjects.Library;
using Architect.Devdesc;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Xml.XPath;

namespace Architect.BaseObjects
{
    [DataContract]
    public class LocalizedString
    {
        public const Char LanguageSeparator = '-';
        public const String CommonCultureName = "en";

        /// <summary>
        /// With all three fields empty, LocalizedValue finds no device and LocalizedOrDefault
        /// returns an empty string.
        /// </summary>
        public LocalizedString()
        {
            Name = string.Empty;
            DefaultValue = string.Empty;
            DeviceName = string.Empty;
        }

        public LocalizedString(String name, String defaultValue, String deviceName)
        {
            // Removes every word-plus-colon prefix, so "local:Title" and "a:b:Title" both become
            // "Title".
            Name = Regex.Replace(name, @"\w{1,}:", string.Empty);
            DefaultValue = defaultValue;
            DeviceName = deviceName;
        }

        [DataMember]
        public String Name { get; set; }

        [DataMember]
        public String DefaultValue { get; set; }

        [DataMember]
        public String DeviceName { get; set; }

        public String LocalizedValue
        {
            get
            {
                string SelectCulture(IDictionary<string, Language> languages)
                {
                    // For the culture "pt-BR" the candidates are "pt-BR", then "pt", then "en".
                    var anyCulture = CultureInfo.CurrentCulture.Name;
                    var anyLanguage = anyCulture.Split(LanguageSeparator).FirstOrDefault();

                    // Pick a language: full exact culture, literal language, common culture.
                    if (!CanUseLanguage(languages, anyCulture))
                    {
                        if (!CanUseLanguage(languages, anyLanguage))
                        {
                            return CanUseLanguage(languages, CommonCultureName) ?
                                CommonCultureName :
                                string.Empty;
                        }

                        return anyLanguage;
                    }

                    return anyCulture;
                }

                // An empty device name, or one without a language table, gives an empty string,
                // which LocalizedOrDefault replaces with DefaultValue.
                if (!string.IsNullOrEmpty(DeviceName)
                    && LibraryWorker.LanguagesByDevice.TryGetValue(DeviceName, out var deviceLanguages))
                {
                    var languages = deviceLanguages.All;

                    var localizedCulture = SelectCulture(languages);

                    if (!string.IsNullOrEmpty(localizedCulture))
                    {
                        // The right language is now selected, so return the corresponding value.
                        return languages[localizedCulture].StringsCollection[Name];
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Evaluates LocalizedValue twice, repeating the whole lookup.
        /// </summary>
        public String LocalizedOrDefault => string.IsNullOrEmpty(LocalizedValue) ? DefaultValue : LocalizedValue;

        public static LocalizedString GetFromDevdescSection(IXPathNavigable xmlElement, String tagName, String deviceName)
        {
            // Only the first element with tagName is used; it needs a "name" attribute to supply
            // the key, and the tag's first text becomes the default value. Otherwise an empty
            // instance is returned, never null.
            var element = DevdescManipulator.GetElementsByTagName(xmlElement, tagName).FirstOrDefault();

            if (element != null && element.HasAttribute("name"))
            {
                var name = element.Attributes["name"].Value;

                var defaultValue = DevdescManipulator.GetXmlTextTag(xmlElement, tagName).FirstOrDefault();

                return new LocalizedString(name, defaultValue, deviceName);
            }

            return new LocalizedString();
        }

        public void OverrideLocalizedValues(String cultureName, string valueOverride)
        {
            // Indexes the table directly instead of using TryGetValue, so languages for DeviceName
            // must already be loaded.
            var languages = LibraryWorker.LanguagesByDevice[DeviceName].All;

            var anyLanguage = cultureName.Split(LanguageSeparator).FirstOrDefault();

            // Tries the exact culture and then its bare language, with no English fallback; since
            // CanUseLanguage requires the key, only an existing entry is replaced and a missing
            // one is never added.
            var selectedLanguage = CanUseLanguage(languages, cultureName)
                    ? cultureName
                    : CanUseLanguage(languages, anyLanguage)
                        ? anyLanguage
                        : string.Empty;

            if (!string.IsNullOrEmpty(selectedLanguage))
            {
                languages[selectedLanguage].StringsCollection[Name] = valueOverride;
            }
        }

        /// <summary>
        /// A language counts only when it is present and already holds this instance's key.
        /// </summary>
        private bool CanUseLanguage(IDictionary<string, Language> languages, string culture)
            => languages.TryGetValue(culture, out var language)
            && language.StringsCollection.ContainsKey(Name);
    }
}
