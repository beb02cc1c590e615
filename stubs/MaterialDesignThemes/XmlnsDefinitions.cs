// Stand-in for the MaterialDesignThemes XAML namespace mapping (not the real library): maps the themes URI to the stub namespace.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]
