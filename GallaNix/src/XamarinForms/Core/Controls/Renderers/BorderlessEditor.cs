using Xamarin.Forms;

namespace XamarinForms.Core.Controls.Renderers
{
    /// <summary>
    /// An Editor whose platform renderer draws no underline or border.
    /// </summary>
    public class BorderlessEditor : Editor
    {
    }
}
