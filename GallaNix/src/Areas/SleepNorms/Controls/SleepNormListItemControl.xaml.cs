/*
 * Frame subclass whose content is declared in its XAML, compiled ahead of time.
 */
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.SleepNorms.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SleepNormListItemControl : Frame
	{
		public SleepNormListItemControl ()
		{
			// Builds the XAML-declared children; named elements stay null until this runs.
			InitializeComponent ();
		}
	}
}
