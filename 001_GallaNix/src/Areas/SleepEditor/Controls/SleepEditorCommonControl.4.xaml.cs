using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using GallaNix.Areas.SleepEditor.ViewModels;
using GallaNix.Areas.SleepEditor.ViewModels.Items;
using GallaNix.Domain;
using GallaNix.Domain.Models;
using Xamarin.Forms;

namespace GallaNix.Areas.SleepEditor.Controls
{
    public partial class SleepEditorCommonControl : Grid
    {
    }
}
