using Xamarin.Forms;

namespace XamarinForms.Core.Controls.Renderers
{
    /// <summary>
    /// An Entry whose platform renderer draws no underline or border.
    /// </summary>
    public class BorderlessEntry : Entry
    {
    }
}
