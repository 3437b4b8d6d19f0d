/*
 * Exposes named colors as static Color properties, each read by passing its key string to
 * ResourceDictionaryHelper.GetValueByKey<Color>. The partial class is also a ResourceDictionary
 * whose constructor loads the entries declared in its compiled XAML. Every color comes as a Light
 * and a Dark variant, and nothing here picks between the two; callers name the variant they want.
 */
using XamarinForms.Core.Helpers;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Resources
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ColorsNew : ResourceDictionary
	{
		/// <summary>
		/// XamlCompilation with Compile means the XAML half of this partial class is compiled at
		/// build time, so malformed markup fails the build rather than this constructor at run
		/// time.
		/// </summary>
		public ColorsNew()
		{
			// Fills this dictionary from the XAML; without the call the instance has no entries.
			InitializeComponent ();
		}

        /// <summary>
        /// Each property is expression-bodied, so the helper runs on every read and no result is
        /// cached. Reading ColorsNew.WhitePageBackgroundLight twice makes two lookups of
        /// "WhitePageBackgroundLight". The getters are static and never use this instance's state,
        /// only the key string.
        /// </summary>
        public static Color WhitePageBackgroundLight => ResourceDictionaryHelper.GetValueByKey<Color>("WhitePageBackgroundLight");
        public static Color GrayPageBackgroundLight => ResourceDictionaryHelper.GetValueByKey<Color>("GrayPageBackgroundLight");
        /// <summary>
        /// The Light side has two page backgrounds, White and Gray, while the Dark side has only
        /// this one.
        /// </summary>
        public static Color PageBackgroundDark => ResourceDictionaryHelper.GetValueByKey<Color>("PageBackgroundDark");

        /// <summary>
        /// The key string is the only link to the resource, and the compiler does not check it.
        /// Renaming a key on one side without the other breaks that property.
        /// </summary>
        public static Color PrimaryLight => ResourceDictionaryHelper.GetValueByKey<Color>("PrimaryLight");
        public static Color PrimaryDark => ResourceDictionaryHelper.GetValueByKey<Color>("PrimaryDark");
        public static Color PrimaryBackgroundLight => ResourceDictionaryHelper.GetValueByKey<Color>("PrimaryBackgroundLight");
        public static Color PrimaryBackgroundDark => ResourceDictionaryHelper.GetValueByKey<Color>("PrimaryBackgroundDark");

        /// <summary>
        /// Tracing one read: ColorsNew.AccentDark calls GetValueByKey&lt;Color&gt;("AccentDark")
        /// and returns whatever Color the helper yields for that key.
        /// </summary>
        public static Color AccentLight => ResourceDictionaryHelper.GetValueByKey<Color>("AccentLight");
        public static Color AccentDark => ResourceDictionaryHelper.GetValueByKey<Color>("AccentDark");

        public static Color InputControlLight => ResourceDictionaryHelper.GetValueByKey<Color>("InputControlLight");
        public static Color InputControlDark => ResourceDictionaryHelper.GetValueByKey<Color>("InputControlDark");

        /// <summary>
        /// The Day and Night groups each hold four keys, border and background in both variants.
        /// </summary>
        public static Color DayBorderLight => ResourceDictionaryHelper.GetValueByKey<Color>("DayBorderLight");
        public static Color DayBorderDark => ResourceDictionaryHelper.GetValueByKey<Color>("DayBorderDark");
        public static Color DayBackgroundLight => ResourceDictionaryHelper.GetValueByKey<Color>("DayBackgroundLight");
        public static Color DayBackgroundDark => ResourceDictionaryHelper.GetValueByKey<Color>("DayBackgroundDark");

        public static Color NightBorderLight => ResourceDictionaryHelper.GetValueByKey<Color>("NightBorderLight");
        public static Color NightBorderDark => ResourceDictionaryHelper.GetValueByKey<Color>("NightBorderDark");
        public static Color NightBackgroundLight => ResourceDictionaryHelper.GetValueByKey<Color>("NightBackgroundLight");
        public static Color NightBackgroundDark => ResourceDictionaryHelper.GetValueByKey<Color>("NightBackgroundDark");

        /// <summary>
        /// The Positive, Neutral and Negative groups share one shape: background and border, each
        /// in Light and Dark. Adding a fourth group means adding four properties and four matching
        /// resource keys.
        /// </summary>
        public static Color PositiveBackgroundLight => ResourceDictionaryHelper.GetValueByKey<Color>("PositiveBackgroundLight");
        public static Color PositiveBackgroundDark => ResourceDictionaryHelper.GetValueByKey<Color>("PositiveBackgroundDark");
        public static Color PositiveBorderLight => ResourceDictionaryHelper.GetValueByKey<Color>("PositiveBorderLight");
        public static Color PositiveBorderDark => ResourceDictionaryHelper.GetValueByKey<Color>("PositiveBorderDark");

        public static Color NeutralBackgroundLight => ResourceDictionaryHelper.GetValueByKey<Color>("NeutralBackgroundLight");
        public static Color NeutralBackgroundDark => ResourceDictionaryHelper.GetValueByKey<Color>("NeutralBackgroundDark");
        public static Color NeutralBorderLight => ResourceDictionaryHelper.GetValueByKey<Color>("NeutralBorderLight");
        public static Color NeutralBorderDark => ResourceDictionaryHelper.GetValueByKey<Color>("NeutralBorderDark");

        public static Color NegativeBackgroundLight => ResourceDictionaryHelper.GetValueByKey<Color>("NegativeBackgroundLight");
        public static Color NegativeBackgroundDark => ResourceDictionaryHelper.GetValueByKey<Color>("NegativeBackgroundDark");
        public static Color NegativeBorderLight => ResourceDictionaryHelper.GetValueByKey<Color>("NegativeBorderLight");
        public static Color NegativeBorderDark => ResourceDictionaryHelper.GetValueByKey<Color>("NegativeBorderDark");

        /// <summary>
        /// Each chart series has a main color and a Background color, each in both variants.
        /// </summary>
        public static Color ChartTotalSleepLight => ResourceDictionaryHelper.GetValueByKey<Color>("ChartTotalSleepLight");
        public static Color ChartTotalSleepDark => ResourceDictionaryHelper.GetValueByKey<Color>("ChartTotalSleepDark");
        public static Color ChartTotalSleepBackgroundLight => ResourceDictionaryHelper.GetValueByKey<Color>("ChartTotalSleepBackgroundLight");
        public static Color ChartTotalSleepBackgroundDark => ResourceDictionaryHelper.GetValueByKey<Color>("ChartTotalSleepBackgroundDark");

        public static Color ChartWakeLight => ResourceDictionaryHelper.GetValueByKey<Color>("ChartWakeLight");
        public static Color ChartWakeDark => ResourceDictionaryHelper.GetValueByKey<Color>("ChartWakeDark");
        public static Color ChartWakeBackgroundLight => ResourceDictionaryHelper.GetValueByKey<Color>("ChartWakeBackgroundLight");
        public static Color ChartWakeBackgroundDark => ResourceDictionaryHelper.GetValueByKey<Color>("ChartWakeBackgroundDark");

        /// <summary>
        /// BottomSheet and ContentBottomSheet are separate keys, so the two backgrounds can be set
        /// to different colors.
        /// </summary>
        public static Color BottomSheetBackgroundLight => ResourceDictionaryHelper.GetValueByKey<Color>("BottomSheetBackgroundLight");
        public static Color BottomSheetBackgroundDark => ResourceDictionaryHelper.GetValueByKey<Color>("BottomSheetBackgroundDark");

        /// <summary>
        /// Like the other properties, this key string must match its resource entry exactly.
        /// </summary>
        public static Color ContentBottomSheetBackgroundLight => ResourceDictionaryHelper.GetValueByKey<Color>("ContentBottomSheetBackgroundLight");
        public static Color ContentBottomSheetBackgroundDark => ResourceDictionaryHelper.GetValueByKey<Color>("ContentBottomSheetBackgroundDark");
    }
}
