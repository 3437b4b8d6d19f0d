namespace Xamarin.Core.Infrastructure.Widgets
{
    public enum WidgetType
    {
        Small,
        Wide
    }
}
