/*
 * Code-behind for a SwipeView whose content is defined in XAML that is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GallaNix.Areas.Additional.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KnowledgeBaseTagItemView : SwipeView
    {
        public KnowledgeBaseTagItemView()
        {
            // Loads the XAML-declared content; without this call the view shows none of it.
            InitializeComponent();
        }
    }
}
