using System.Linq;

namespace Architect.IECLanguageManager
{
	/// <summary>
	/// Has methods and properties to build a VAR_GLOBAL block in IEC61131-3.
	/// </summary>
	public class GvlBuilder : GenericCodeBuilder
	{
		const string GlobalVariableDefinitionSection = "VAR_GLOBAL";

		/// <summary>
		/// Wraps the base content in VAR_GLOBAL and END_VAR lines. Empty content still leaves a
		/// blank line between them.
		/// </summary>
		public override string GetVariablesContent()
		{
			var content = base.GetVariablesContent();

			return string.Join("\n", GlobalVariableDefinitionSection, content, "END_VAR");
		}
	}
}
