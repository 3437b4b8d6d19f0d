using Xamarin.Forms.Xaml;

// Every page and view's XAML is compiled with XamlC at build time.
[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
