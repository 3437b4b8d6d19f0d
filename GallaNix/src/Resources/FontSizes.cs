using System.Collections.Generic;
using Xamarin.Forms;

namespace GallaNix.Resources
{
    /// <summary>
    /// Typed access to the shared font sizes in the application resources; each size is read from
    /// the resources once and then served from a cache for the rest of the process.
    /// </summary>
    public static class FontSizes
    {
        public static double TitleFontSize
        {
            get { return GetValue("TitleFontSize"); }
        }
        public static double HeaderFontSize
        {
            get { return GetValue("HeaderFontSize"); }
        }
        public static double CaptionFontSize
        {
            get { return GetValue("CaptionFontSize"); }
        }
        public static double BodyFontSize
        {
            get { return GetValue("BodyFontSize"); }
        }
        public static double SubBodyFontSize
        {
            get { return GetValue("SubBodyFontSize"); }
        }
        public static double MicroFontSize
        {
            get { return GetValue("MicroFontSize"); }
        }

        private static double GetValue(string key)
        {
            // Later changes to Application.Current.Resources are not seen for a key already
            // cached.
            if (_values.ContainsKey(key)) return _values[key];

            // A missing key or a resource that is not a boxed double throws here, and nothing is
            // cached for that key.
            double value = (double)Application.Current.Resources[key];
            _values.Add(key, value);
            return value;
        }

        private static readonly Dictionary<string, double> _values = new Dictionary<string, double>();
    }
}
