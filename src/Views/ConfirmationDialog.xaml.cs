/*
 * WPF code-behind for a user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace NorsaTra.FloorGenerator.Plugin.Views;

public partial class ConfirmationDialog : UserControl
{
    public ConfirmationDialog()
    {
        // Builds the controls declared in the paired XAML file.
        InitializeComponent();
    }
}
