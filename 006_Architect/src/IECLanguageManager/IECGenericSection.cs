/*
 * Stores one section's lines as a single newline-separated string and renders it with an optional
 * header and footer.
 */
namespace Architect.IECLanguageManager
{
    public class IECGenericSection
    {
        private readonly string name;
        private readonly string header;
        private readonly string footer;
        private string content;

        public IECGenericSection(string sectionName)
        {
            this.name = sectionName;
        }

        public IECGenericSection(string sectionName, string sectionHeader, string sectionFooter)
        {
            this.name = sectionName;
            this.header = sectionHeader;
            this.footer = sectionFooter;
        }

        public void IncludeLine(string sourceCodeLine)
        {
            // The newline goes only between lines, so the first line has no leading newline. An
            // empty first line leaves the content empty, so the next line also gets no separator.
            if (!string.IsNullOrEmpty(this.content))
                this.content += GenericCodeBuilder.IECDefaultNewLine;

            this.content += sourceCodeLine;
        }

        /// <summary>
        /// Gets the content of this section included header and footer.
        /// </summary>
        /// <returns>Source code of the <see cref="IECGenericSection"/> </returns>
        public virtual string GetContent()
        {
            // For example, header "VAR", one line "a : INT;" and footer "END_VAR" give "VAR\na :
            // INT;\nEND_VAR". With no header and no lines, the footer is still added, giving
            // "\nEND_VAR".
            var resul = !string.IsNullOrEmpty(this.header) ? string.IsNullOrEmpty(this.content) ? this.header : (this.header + GenericCodeBuilder.IECDefaultNewLine + this.content) : this.content;
            if (!string.IsNullOrEmpty(this.footer)) resul += GenericCodeBuilder.IECDefaultNewLine + this.footer;
            return resul;
        }
    }
}
