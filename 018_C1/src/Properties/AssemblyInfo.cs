using System.Windows;

// The controls' default styles (C1MoveToPointSlider's) are in this assembly's themes/generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
