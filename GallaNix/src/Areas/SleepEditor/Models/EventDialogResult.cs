using GallaNix.DAL.Models.Events;

namespace GallaNix.Areas.SleepEditor.Models
{
	public sealed class EventDialogResult
	{
		public EventDialogResult()
		{
		}

		/// <summary>
		/// Matches the edited event back to its list item.
		/// </summary>
		public string PresentationId { get; set; }

		public SleepFoodDb Item { get; set; }
	}
}
