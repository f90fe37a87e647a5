/*
 * Holds a device-description element whose default value is a set of named sub-elements, keyed by
 * name, rather than text.
 */
#region Using Directives

using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

#endregion

namespace Architect.Devdesc
{
    /// <summary>
    /// A default value element that holds named sub-elements instead of text.
    /// </summary>
    public class RecursiveElementTag : SingleElementTag
    {
        #region Constructors

        public RecursiveElementTag(string name, IDictionary<string, SingleElementTag> value)
            : base(name, string.Empty)
        {
            DefaultValue = value;
        }
        #endregion

        #region Properties

        /// <summary>
        /// This hides the base DefaultValue, which the constructor sets to empty text, so code that
        /// holds the object as a SingleElementTag reads that empty text and not the dictionary.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", 
            Justification = "The setter is required to correctly save/load of the property by the serializer.")]
        public new IDictionary<string, SingleElementTag> DefaultValue { get; set; }
        #endregion
    }
}
