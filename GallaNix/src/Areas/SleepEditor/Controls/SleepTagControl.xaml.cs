using NodaTime;

namespace GallaNix.Areas.SleepEditor.Controls
{
    public partial class SleepTagControl
    {
        /// <summary>
        /// Builds the control from its XAML.
        /// </summary>
        public SleepTagControl()
        {
            InitializeComponent();
        }
    }
}
