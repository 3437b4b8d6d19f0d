using System.Threading.Tasks;
using Xamarin.Forms;

namespace XamarinForms.Core.Extensions
{
    public static class ShellExtensions
    {
        /// <summary>
        /// Navigates one page back in the Shell.
        /// </summary>
        public static Task GoBack(this Shell shell)
        {
            return shell.GoToAsync("..");
        }
    }
}
