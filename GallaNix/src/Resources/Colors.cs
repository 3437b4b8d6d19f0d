namespace GallaNix.Resources {
    using System.Collections.Generic;
    using Xamarin.Forms;

    /// <summary>
    /// Класс содержит ссылки на цвета используемые в приложение.
    /// </summary>
    public static class Colors
    {
        /// <summary>
        /// The cache fills lazily on first read of each key and is never cleared. A colour read
        /// once keeps that value for the life of the process, even if the application resources are
        /// replaced later, for example on a theme change.
        /// </summary>
        private static readonly Dictionary<string, Color> _values = new Dictionary<string, Color>();

        /// <summary>
        /// Основной цвет текста в светлой теме.
        /// </summary>
        public static Color PrimaryTextColorLight => GetValue("PrimaryTextColorLight");

        /// <summary>
        /// Основной цвет текста в темной теме.
        /// </summary>
        public static Color PrimaryTextColorDark => GetValue("PrimaryTextColorDark");

        /// <summary>
        /// Дополнительный цвет текста в светлой теме.
        /// </summary>
        public static Color SecondaryTextColorLight => GetValue("SecondaryTextColorLight");

        /// <summary>
        /// Дополнительный цвет текста в темной теме.
        /// </summary>
        public static Color SecondaryTextColorDark => GetValue("SecondaryTextColorDark");

        /// <summary>
        /// Цвет фона контента в светлой теме.
        /// </summary>
        public static Color ContentBackgroundColorLight => GetValue("ContentBackgroundColorLight");

        /// <summary>
        /// Цвет фона контента в темной теме.
        /// </summary>
        public static Color ContentBackgroundColorDark => GetValue("ContentBackgroundColorDark");

        /// <summary>
        /// Цвет ошибки в светлой теме.
        /// </summary>
        public static Color ErrorColorLight => GetValue("ErrorColorLight");

        /// <summary>
        /// Цвет ошибки в светлой теме.
        /// </summary>
        public static Color ErrorColorDark => GetValue("ErrorColorDark");

        /// <summary>
        /// Цвет внимания в светлой теме.
        /// </summary>
        public static Color WarningColorLight => GetValue("WarningColorLight");

        /// <summary>
        /// Цвет внимания в светлой теме.
        /// </summary>
        public static Color WarningColorDark => GetValue("WarningColorDark");

        /// <summary>
        /// Цвет успешного завершения в светлой теме.
        /// </summary>
        public static Color SuccessColorLight => GetValue("SuccessColorLight");

        /// <summary>
        /// Цвет успешного завершения в светлой теме.
        /// </summary>
        public static Color SuccessColorDark => GetValue("SuccessColorDark");

        /// <summary>
        /// Цвет прозрачности пальца используемого при эффекте нажатия.
        /// </summary>
        public static Color RippleColorLight => GetValue("RippleColorLight");

        /// <summary>
        /// Цвет прозрачности пальца используемого при эффекте нажатия.
        /// </summary>
        public static Color RippleColorDark => GetValue("RippleColorDark");

        /// <summary>
        /// Цвет непрозрачности ночного сна.
        /// </summary>
        public static Color NightSleepOpacityColorLight => GetValue("NightSleepOpacityColorLight");

        /// <summary>
        /// Цвет непрозрачности ночного сна.
        /// </summary>
        public static Color NightSleepOpacityColorDark => GetValue("NightSleepOpacityColorDark");

        /// <summary>
        /// Цвет непрозрачности дневного сна.
        /// </summary>
        public static Color DaySleepOpacityColorLight => GetValue("DaySleepOpacityColorLight");

        /// <summary>
        /// Цвет непрозрачности дневного сна.
        /// </summary>
        public static Color DaySleepOpacityColorDark => GetValue("DaySleepOpacityColorDark");

        /// <summary>
        /// Цвет фона страницы в светлой теме.
        /// </summary>
        public static Color PageBackgroundColorLight => GetValue("PageBackgroundColorLight");

        /// <summary>
        /// Must be called only after Application.Current exists and its resources are loaded;
        /// otherwise the lookup fails. A key absent from the resource dictionary throws from the
        /// indexer, and a resource that is not a Color fails the cast, so nothing is cached in
        /// either case.
        /// </summary>
        private static Color GetValue(string key)
        {
            // Cached colours are returned without touching the resource dictionary again.
            if (_values.ContainsKey(key))
            {
                return _values[key];
            }

            var value = (Color)Application.Current.Resources[key];
            // The value is stored only after a successful lookup and cast, so a failed read can be
            // retried on the next call.
            _values.Add(key, value);

            return value;
        }
    }
}
