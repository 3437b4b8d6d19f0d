/*
 * Immutable item that carries the text of a header row in the sleep list.
 */
namespace GallaNix.Areas.SleepList.ViewModels.Items
{
    public sealed class SleepListHeaderItemViewModel
    {
        public string Text { get; }

        public SleepListHeaderItemViewModel(string text)
        {
            Text = text;
        }
    }
}
