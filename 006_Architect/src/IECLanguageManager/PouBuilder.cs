using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Architect.BaseObjects;
using Architect.Enums;

namespace Architect.IECLanguageManager
{
	/// <summary>
	/// Has methods and properties to build POUs in IEC61131-3.
	/// </summary>
	public class PouBuilder : GenericCodeBuilder
	{
		private readonly string pouType;

		private readonly IECDataType? returnType;
		
		private readonly string name;

		public PouBuilder(string pouType, string name)
		{
			this.pouType = pouType;
			this.name = name;

			// This check runs before CreateDefaultSections so that a FUNCTION built without a
			// return type fails with this message rather than the generic one. The match is
			// case-sensitive, so "function" falls through and is rejected as an invalid POU type.
			if (this.pouType.Equals("FUNCTION", StringComparison.InvariantCulture))
			{
				throw new ArgumentException("Functions require a return Type.");
			}

			CreateDefaultSections();
		}
		
		/// <summary>
		/// Any POU type may be given a return type, but only FUNCTION prints it in the header.
		/// </summary>
		public PouBuilder(string pouType, string name, IECDataType returnType)
		{
			this.pouType = pouType;
			this.name = name;
			this.returnType = returnType;

			CreateDefaultSections();
		}

		/// <summary>
		/// Not set by the constructors. Every method that reads it creates it on first use, so it
		/// is never null after such a call.
		/// </summary>
		public Dictionary<string, IECGenericSection> ProgramSourceCode { get; private set; }

		public override string SectionsSeparator => "\n";

		public bool ContainsCodeSection(string sectionName)
		{
			if (this.ProgramSourceCode == null) this.ProgramSourceCode = new Dictionary<string, IECGenericSection>();

			return this.ProgramSourceCode.ContainsKey(sectionName);
		}

		/// <summary>
		/// The first line for an unknown section creates that section without a header.
		/// </summary>
		public void IncludeCode(string sectionName, string sourceCodeLine)
		{
			if (this.ProgramSourceCode == null) this.ProgramSourceCode = new Dictionary<string, IECGenericSection>();

			if (!this.ProgramSourceCode.ContainsKey(sectionName))
			{
				this.ProgramSourceCode.Add(sectionName, new IECGenericSection(sectionName));
			}

			this.ProgramSourceCode[sectionName].IncludeLine(sourceCodeLine);
		}

		/// <summary>
		/// Does nothing if the section already exists, so an existing header is never replaced.
		/// </summary>
		public void IncludeCodeSection(string sectionName, string sectionHeader)
		{
			if (this.ProgramSourceCode == null) this.ProgramSourceCode = new Dictionary<string, IECGenericSection>();

			if (!this.ProgramSourceCode.ContainsKey(sectionName))
			{
				this.ProgramSourceCode.Add(sectionName, new IECGenericSection(sectionName, sectionHeader, string.Empty));
			}
		}

		/// <summary>
		/// The header line, for example "PROGRAM Main" or "FUNCTION Add : INT", precedes the base
		/// variable sections. The return type is printed with the enum's own name, not its
		/// Description.
		/// </summary>
		public override string GetVariablesContent()
		{
			return (this.pouType.Equals("FUNCTION", StringComparison.InvariantCulture)
					   ? string.Format(
						   CultureInfo.InvariantCulture,
						   @"{0} {1} : {2}",
						   this.pouType,
						   this.name,
						   this.returnType)
					   : string.Format(CultureInfo.InvariantCulture, "{0} {1}", this.pouType, this.name)) + "\n"
				   + base.GetVariablesContent();
		}

		/// <summary>
		/// Sections with empty content are skipped, and the rest are separated by a blank line.
		/// With no content at all, the result is an empty string.
		/// </summary>
		public string GetCodeContent()
		{
			if (this.ProgramSourceCode == null) this.ProgramSourceCode = new Dictionary<string, IECGenericSection>();

			var programSourceCode =
				ProgramSourceCode.Values.Where(section => !string.IsNullOrEmpty(section.GetContent()))
					.Select(section => section.GetContent());

			if (programSourceCode != null)
			{
				return programSourceCode.Count() == 1
						   ? programSourceCode.FirstOrDefault()
						   : string.Join("\n\n", programSourceCode);
			}

			return string.Empty;
		}

		/// <summary>
		/// An unrecognised type throws here, so both constructors reject it. FUNCTION gets no
		/// VAR_OUTPUT, because its result is the return value.
		/// </summary>
		private void CreateDefaultSections()
		{
			if (this.pouType.Equals("PROGRAM", StringComparison.InvariantCulture))
			{
				IncludeVariableSection(
					"VAR",
					"VAR",
					"END_VAR");
			}
			else if (this.pouType.Equals("FUNCTION_BLOCK", StringComparison.InvariantCulture))
			{
				IncludeVariableSection(
					"VAR_INPUT",
					"VAR_INPUT",
					"END_VAR");
				IncludeVariableSection(
					"VAR_OUTPUT",
					"VAR_OUTPUT",
					"END_VAR");
				IncludeVariableSection(
					"VAR",
					"VAR",
					"END_VAR");
			}
			else if (this.pouType.Equals("FUNCTION", StringComparison.InvariantCulture))
			{
				IncludeVariableSection(
					"VAR_INPUT",
					"VAR_INPUT",
					"END_VAR");
				IncludeVariableSection(
					"VAR",
					"VAR",
					"END_VAR");
			}
			else
			{
				throw new ArgumentException("Invalid POU Type.");
			}
		}
	}
}
