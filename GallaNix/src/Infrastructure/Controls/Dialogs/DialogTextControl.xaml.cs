using System;
using GallaNix.Infrastructure.Element;

namespace GallaNix.Infrastructure.Controls.Dialogs
{
    public partial class DialogTextControl
    {
        private void HeaderLabel_OnSizeChanged(object sender, EventArgs e)
        {
            // Copies the label colour to the header container whenever the label is resized.
            Header.Element().BackgroundColor = HeaderLabel.BackgroundColor;
        }

        private void BodyLabel_OnSizeChanged(object sender, EventArgs e)
        {
            BodyFrame.Element().BackgroundColor = BodyLabel.BackgroundColor;
        }

        private void ResizeTap(object sender, EventArgs e)
        {
            // Toggles whether the dialog keeps its current size.
            IsPinSize = !IsPinSize;
        }
    }
}
