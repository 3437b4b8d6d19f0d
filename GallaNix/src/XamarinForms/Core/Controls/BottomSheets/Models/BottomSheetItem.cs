namespace XamarinForms.Core.Controls.BottomSheets.Models
{
    /// <summary>
    /// A text entry of a bottom sheet; a destructive one is drawn in the error colour.
    /// </summary>
    public class BottomSheetItem : BottomSheetItemBase
    {
        public BottomSheetItem(string text, bool isDestructive = false)
        {
            Text = text;
            IsDestructive = isDestructive;
        }

        public string Text { get; }

        public bool IsDestructive { get; }
    }
}
