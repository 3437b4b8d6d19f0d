namespace GallaNix.Models.Enums
{
    /// <summary>
    /// Sent as int with the widget pin request; the values match
    /// Xamarin.Core.Infrastructure.Widgets.WidgetType.
    /// </summary>
    public enum WidgetType
    {
        Small = 0,
        Wide = 1
    }
}
