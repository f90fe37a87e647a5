/*
 * Gathers IEC variable declaration lines into named sections and joins the non-empty sections into
 * one text block. Both IncludeVariableSection and the line-adding methods create the dictionary on
 * first use. A section created by a line gets no header or footer. A later IncludeVariableSection
 * with the same name leaves that section unchanged, so headers must be declared before the first
 * line.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Architect.IECLanguageManager
{
    public class GenericCodeBuilder
    {
        public const string IECDefaultNewLine = "\n";

        public Dictionary<string, IECGenericSection> VariablesDeclaration { get; private set; }

        public GenericCodeBuilder()
        {

        }

        public virtual string SectionsSeparator { get { return IECDefaultNewLine + IECDefaultNewLine; } }

        public void IncludeVariable(string sectionName, IECVariable variable)
        {
            IncludeLine(sectionName, variable.VariableDeclaration);
        }

        public void IncludeVariables(string sectionName, IEnumerable<IECVariable> variables)
        {
            foreach (var item in variables)
            {
                IncludeLine(sectionName, item.VariableDeclaration);
            }
        }

        public virtual string GetVariablesContent()
        {
            if (this.VariablesDeclaration == null)
                return string.Empty;

            // Sections whose rendered content is null or empty are dropped. A single section is
            // returned as-is; otherwise the sections are joined with SectionsSeparator. For
            // example, "A" and "B" become "A\n\nB". No sections gives an empty string.
            var result = this.VariablesDeclaration.Values.Where(section => !string.IsNullOrEmpty(section.GetContent())).Select(section => section.GetContent());
            return result != null ? ((result.Count() == 1) ? result.FirstOrDefault() : string.Join(SectionsSeparator, result)) : string.Empty;
        }

        public void IncludeVariableSection(string sectionName, string sectionHeader, string sectionFooter)
        {
            if (this.VariablesDeclaration == null) this.VariablesDeclaration = new Dictionary<string, IECGenericSection>();

            // An existing section keeps its original header and footer, and a duplicate name is
            // ignored rather than throwing.
            if (!VariablesDeclaration.ContainsKey(sectionName))
            {
                VariablesDeclaration.Add(sectionName, new IECGenericSection(sectionName, sectionHeader, sectionFooter));
            }
        }

        private void IncludeLine(string sectionName, string sourceCodeLine)
        {
            if (this.VariablesDeclaration == null) this.VariablesDeclaration = new Dictionary<string, IECGenericSection>();

            if (!VariablesDeclaration.ContainsKey(sectionName))
            {
                // Sections added implicitly have no header or footer.
                VariablesDeclaration.Add(sectionName, new IECGenericSection(sectionName));
            }

            VariablesDeclaration[sectionName].IncludeLine(sourceCodeLine);
        }
    }
}
