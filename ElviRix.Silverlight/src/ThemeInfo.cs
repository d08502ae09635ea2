using System.Windows;

// The controls' default looks are in this assembly's Themes/generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
