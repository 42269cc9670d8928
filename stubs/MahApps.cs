// Stand-in for MahApps.Metro and MahApps.Metro.IconPacks: only the types that the add-in names. The
// window is a plain WPF window and the icons draw nothing.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window { }
}

namespace MahApps.Metro.IconPacks
{
    public class PackIconPicolIcons : Control { }

    public class MicronsExtension : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider) => new PackIconPicolIcons();
    }

    public class MaterialExtension : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider) => new PackIconPicolIcons();
    }
}
