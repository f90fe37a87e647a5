using System.Collections.Generic;

namespace Architect.Devdesc
{
    /// <summary>
    /// The string tables of one device, by language name, as read from its device descriptions.
    /// </summary>
    public class Languages
    {
        public Languages(string deviceName, IDictionary<string, Language> languages)
        {
            DeviceName = deviceName;
            All = languages;
        }

        public string DeviceName { get; }

        /// <summary>
        /// The live collection: overrides written to it are read back by every localized string of the device.
        /// </summary>
        public IDictionary<string, Language> All { get; }

        /// <summary>
        /// Merges other string tables in: a known language gets only the keys it lacks, an unknown one is added.
        /// </summary>
        public void UpdateLanguages(IDictionary<string, Language> languages)
        {
            foreach (var language in languages)
            {
                if (All.TryGetValue(language.Key, out Language existing))
                {
                    existing.UpdateStringsCollection(language.Value.StringsCollection);
                }
                else
                {
                    All.Add(language.Key, language.Value);
                }
            }
        }
    }
}
