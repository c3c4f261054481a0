using System.Windows;
using System.Windows.Markup;

// The control templates live in Themes/generic.xaml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

// The XAML namespace that the panel's value template (C1OlapPanel.CreateValueTemplate) maps to these controls.
[assembly: XmlnsDefinition("http://schemas.veltenor.com/winfx/2006/xaml", "C1.WPF.Olap")]
