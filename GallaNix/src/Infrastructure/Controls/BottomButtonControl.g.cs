namespace GallaNix.Infrastructure.Controls
{
	public partial class BottomButtonControl : global::Xamarin.Forms.ContentView
	{
		public BottomButtonControl()
		{
			InitializeComponent();
		}

		public static readonly global::Xamarin.Forms.BindableProperty TextProperty = global::Xamarin.Forms.BindableProperty.Create("Text", typeof(string), typeof(BottomButtonControl), string.Empty, global::Xamarin.Forms.BindingMode.OneWay);
		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}
		public static readonly global::Xamarin.Forms.BindableProperty CommandProperty = global::Xamarin.Forms.BindableProperty.Create("Command", typeof(global::System.Windows.Input.ICommand), typeof(BottomButtonControl), null, global::Xamarin.Forms.BindingMode.OneWay);
		public global::System.Windows.Input.ICommand Command
		{
			get { return (global::System.Windows.Input.ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}
	}
}
