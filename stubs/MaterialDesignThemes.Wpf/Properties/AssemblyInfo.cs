// Stand-in for MaterialDesignThemes.Wpf (Material Design in XAML Toolkit): its XAML namespace maps to
// this assembly, and Themes/Generic.xaml holds the look of the controls defined here.
using System.Windows;
using System.Windows.Markup;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]
[assembly: XmlnsPrefix("http://materialdesigninxaml.net/winfx/xaml/themes", "materialDesign")]
