using System.Timers;
using XamarinForms.Core.Classes;
using Xamarin.Forms;

namespace XamarinForms.Core.Controls
{
}
