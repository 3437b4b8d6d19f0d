using System.Windows.Input;
using Xamarin.Forms;

namespace GallaNix.Infrastructure.Controls.Toolbars
{
    /// <summary>
    /// A date toolbar: a grid whose back and next buttons run BackCommand and NextCommand.
    /// </summary>
    public abstract class ToolbarBase : Grid
    {
        /// <summary>
        /// Neither command has a default; both stay null until set or bound.
        /// </summary>
        public static readonly BindableProperty BackCommandProperty =
            BindableProperty.Create(nameof(BackCommand), typeof(ICommand), typeof(ToolbarBase));

        public static readonly BindableProperty NextCommandProperty =
            BindableProperty.Create(nameof(NextCommand), typeof(ICommand), typeof(ToolbarBase));

        public ICommand BackCommand
        {
            get => (ICommand)GetValue(BackCommandProperty);
            set => SetValue(BackCommandProperty, value);
        }

        public ICommand NextCommand
        {
            get => (ICommand)GetValue(NextCommandProperty);
            set => SetValue(NextCommandProperty, value);
        }
    }
}
