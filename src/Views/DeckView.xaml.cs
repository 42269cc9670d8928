/*
 * WPF code-behind for a user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace NorsaTra.FloorGenerator.Plugin.Views
{
    public partial class DeckView : UserControl
    {
        public DeckView()
        {
            // Without this call, the control renders with no content.
            this.InitializeComponent();
        }
    }
}
