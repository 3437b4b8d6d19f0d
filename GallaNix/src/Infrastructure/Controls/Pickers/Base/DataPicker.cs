using GallaNix.Infrastructure.Element;
using GallaNix.Infrastructure.Presentation;

namespace GallaNix.Infrastructure.Controls.Pickers.Base
{
}
