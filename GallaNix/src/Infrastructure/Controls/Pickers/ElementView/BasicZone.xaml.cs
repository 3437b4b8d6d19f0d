using Microsoft.AppCenter.Crashes;
using GallaNix.Common.Types;
using GallaNix.Infrastructure.Element;
using GallaNix.Infrastructure.Extensions;
using GallaNix.Infrastructure.Presentation;
using GallaNix.Infrastructure.Presentation.Models;
using GallaNix.Resources;
using XamarinForms.Core.Classes;

namespace GallaNix.Infrastructure.Controls.Pickers.ElementView
{
    public partial class BasicZone
    {
        /// <summary>
        /// Does nothing, so accent colour changes have no visible effect here.
        /// </summary>
        void AccentColorChanged()
        {
        }
    }
}
