using System;
using System.Collections.Generic;
using Architect.Enums;

namespace Architect.Networks
{
    /// <summary>
    /// The addressing fields of one Ethernet interface while NetworkHelper validates them: each
    /// field's display name and value, and the error messages found for it.
    /// </summary>
    public class EthernetData
    {
        private readonly Dictionary<EthernetFieldsEnum, string> names = new Dictionary<EthernetFieldsEnum, string>();
        private readonly Dictionary<EthernetFieldsEnum, string> values = new Dictionary<EthernetFieldsEnum, string>();
        private readonly Dictionary<EthernetFieldsEnum, List<string>> errorMessages = new Dictionary<EthernetFieldsEnum, List<string>>();

        /// <param name="ipMethod">The IP addressing method of a half-cluster network (SIMULTANEOUS for others).</param>
        /// <param name="isExpansion">True for an interface of an Ethernet expansion module.</param>
        public EthernetData(string ipMethod, bool isExpansion)
        {
            IpMethod = ipMethod;
            IsExpansion = isExpansion;
        }

        public string IpMethod { get; }

        public bool IsExpansion { get; }

        /// <summary>
        /// True once the mask and gateway were found to make a usable subnet; the addresses are
        /// checked against it only then.
        /// </summary>
        public bool IsValidSubnet { get; set; }

        public void AddField(EthernetFieldsEnum field, string name, string value)
        {
            names[field] = name;
            values[field] = value;
        }

        /// <summary>
        /// The value of a field, or an empty text for a field that was not added or is empty.
        /// </summary>
        public string GetFieldValue(EthernetFieldsEnum field)
        {
            return values.TryGetValue(field, out string value) && value != null ? value : string.Empty;
        }

        public string GetFieldName(EthernetFieldsEnum field)
        {
            return names.TryGetValue(field, out string name) ? name : string.Empty;
        }

        /// <summary>
        /// Adds a message to those of the field; a null or empty message (a check that passed) adds nothing.
        /// </summary>
        public void AddFieldErrorMessages(EthernetFieldsEnum field, string errorMessage)
        {
            if (string.IsNullOrEmpty(errorMessage))
            {
                return;
            }

            if (!errorMessages.TryGetValue(field, out List<string> messages))
            {
                errorMessages[field] = messages = new List<string>();
            }

            messages.Add(errorMessage);
        }

        /// <summary>
        /// The field's messages, one a line, or null when the field passed every check.
        /// </summary>
        public string GetFieldErrorMessage(EthernetFieldsEnum field)
        {
            return errorMessages.TryGetValue(field, out List<string> messages) ? string.Join(Environment.NewLine, messages) : null;
        }
    }
}
