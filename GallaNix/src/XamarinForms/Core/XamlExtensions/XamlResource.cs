namespace XamarinForms.Core.XamlExtensions
{
    public partial class XamlResource
    {
    }
}
