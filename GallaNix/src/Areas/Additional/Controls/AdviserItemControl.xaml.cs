/*
 * Declares a Xamarin.Forms content view whose layout is built from its paired XAML.
 */
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using System.Diagnostics.CodeAnalysis;
using GallaNix.Areas.Additional.ViewModels.Items;
using Xamarin.Forms;

namespace GallaNix.Areas.Additional.Controls
{
  public partial class AdviserItemControl : ContentView
    {
        public AdviserItemControl()
        {
            // Builds the XAML-defined children; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
