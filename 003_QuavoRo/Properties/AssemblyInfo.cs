using Xamarin.Forms.Xaml;

// Every XAML file of the app is compiled, also those whose class carries no attribute.
[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
