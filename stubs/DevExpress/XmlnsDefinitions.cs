// Stand-in for DevExpress: maps the DevExpress XAML namespace URIs to the stand-in's CLR namespaces.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/bars", "DevExpress.Xpf.Bars")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/layoutcontrol", "DevExpress.Xpf.LayoutControl")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/core", "DevExpress.Xpf.Core")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/docking", "DevExpress.Xpf.Docking")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/map", "DevExpress.Xpf.Map")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/carousel", "DevExpress.Xpf.Carousel")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/dashboard", "DevExpress.Xpf.Dashboard")]
