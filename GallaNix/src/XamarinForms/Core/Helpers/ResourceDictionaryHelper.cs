using Xamarin.Forms;

namespace XamarinForms.Core.Helpers
{
    public static class ResourceDictionaryHelper
    {
        /// <summary>
        /// Looks the key up in the application resources (merged dictionaries included) at call
        /// time; default(T) when it is missing or of another type.
        /// </summary>
        public static T GetValueByKey<T>(string key)
        {
            if (Application.Current?.Resources != null
                && Application.Current.Resources.TryGetValue(key, out var value)
                && value is T result)
            {
                return result;
            }

            return default;
        }
    }
}
