using Xamarin.Forms;

namespace XamarinForms.Core.XamlExtensions
{
    public class StaticResources
    {
    }
}
