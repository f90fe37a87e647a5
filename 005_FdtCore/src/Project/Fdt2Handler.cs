/*
 * Gives a DTM a tag that is unique within the project, ignoring case, by appending an increasing
 * number, and writes the new tag back through an opened DTM proxy only when it changed.
 */
using OEMFDTContainer.Runtime;
using System;
using System.Globalization;
using System.Linq;

namespace FdtCore.Project
{
	internal static class Fdt2Handler
	{
		internal static void SetUniqueTag(IDTMList projectDtms, IFdt2DTMListItem dtmItem)
		{
			var originalTag = dtmItem.TAG;
			var newTag = CreateUniqueTag(projectDtms, dtmItem, originalTag);

			if (!newTag.Equals(originalTag, StringComparison.InvariantCultureIgnoreCase))
			{
				using (var proxy = dtmItem.OpenDTM())
				{
					proxy.TAG = newTag;
				}
			}
		}

		private static string CreateUniqueTag(IDTMList projectDtms, IFdt2DTMListItem dtmItem, string originalTag)
		{
			var newTag = originalTag;
			var maxLength = 256;
			var count = 0;

			if (newTag.Length > maxLength)
			{
				newTag = newTag.Substring(0, maxLength);
			}

			var tagsInProject = projectDtms
				.Where(dtm => !dtm.Equals(dtmItem))
				.Select(dtm => dtm.TAG.ToUpper(CultureInfo.InvariantCulture)).ToList();

			while (tagsInProject.Contains(newTag.ToUpper(CultureInfo.InvariantCulture)))
			{
				count++;
				// The first suffix tried is 2: a clashing "Pump" becomes "Pump2", then "Pump3",
				// and so on.
				newTag = CreateNewTag(originalTag, count + 1, maxLength);
			}

			return newTag;
		}

		private static string CreateNewTag(string baseTag, int number, int maxLength)
		{
			// Calculate the length of a number
			var numberLegth = 1;
			// Counts the digits of number: 12 reaches 10 but not 100, giving 2.
			for (; number >= Math.Pow(10, numberLegth); numberLegth++)
			{
			}

			// Trims the base so the total fits maxLength; a 256-character base with 12 keeps 254
			// characters.
			var length = Math.Min(baseTag.Length + numberLegth, maxLength);
			return baseTag.Substring(0, length - numberLegth) + number.ToString("D", CultureInfo.InvariantCulture);
		}
	}
}
