namespace XamarinForms.Core.XamlExtensions
{
    /// <summary>
    /// Format options of a XamlResourceExtension (Format, Light, Dark).
    /// </summary>
    public class FormatExtension
    {
    }
}
