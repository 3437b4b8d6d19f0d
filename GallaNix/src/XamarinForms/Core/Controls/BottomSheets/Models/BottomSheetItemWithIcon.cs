using Xamarin.Forms;

namespace XamarinForms.Core.Controls.BottomSheets.Models
{
    /// <summary>
    /// A bottom sheet entry with an icon before its text.
    /// </summary>
    public class BottomSheetItemWithIcon : BottomSheetItem
    {
        public BottomSheetItemWithIcon(ImageSource icon, string text, bool isDestructive = false)
            : base(text, isDestructive)
        {
            Icon = icon;
        }

        public ImageSource Icon { get; }
    }
}
