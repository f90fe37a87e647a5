/*
 * Wraps one LogEntry as a grid row. Every displayed property reads straight from the entry, and
 * column headers come from resource strings. The entry itself and its severity name are flagged as
 * not visible, and the image column has an empty header.
 */
using System.Windows.Media;
using Architect.FrameworkExtensions.DataAnnotations;
using Architect.LogMessages;
using Architect.Properties;
using System.ComponentModel.DataAnnotations;

namespace Architect.TableSources.Log
{
	public class Item : ItemBase
	{
		[DataGridColumn(IsVisible = false)]
		public LogEntry LogEntry { get; set; }

		[DataGridColumn(IsVisible = false)]
		public string SeverityName => LogEntry.SeverityName;

		[Display(Name = "")]
		[DataGridColumn(IsVisible = true)]
		public ImageSource Image => LogEntry.SeverityIcon;

		[Display(Name = nameof(Resources.LogMessages_Time), ResourceType = typeof(Resources))]
		public string Timestamp => LogEntry.Timestamp;

		[Display(Name = nameof(Resources.Shared_Origin), ResourceType = typeof(Resources))]
		public string Origin => LogEntry.Origin;

		[Display(Name = nameof(Resources.LogMessages_Device), ResourceType = typeof(Resources))]
		public string Device => LogEntry.Device;

		[Display(Name = nameof(Resources.Shared_Message), ResourceType = typeof(Resources))]
		[DataGridColumn(AlignToLeft = true)]
		public string Text => LogEntry.Text;

		/// <summary>
		/// Raises change notifications for the Id, width and alternation-index properties declared
		/// outside this class, so bound views read them again; the entry-backed properties are not
		/// notified here.
		/// </summary>
		public void NotifyIDProperties()
		{
			OnPropertyChanged(nameof(Id));
			OnPropertyChanged(nameof(RowHeaderWidth));
			OnPropertyChanged(nameof(IdWidth));
			OnPropertyChanged(nameof(AlternationIndex));
		}
	}
}
