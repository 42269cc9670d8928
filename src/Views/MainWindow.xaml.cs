/*
 * Main window that hides rather than closes: a close request is cancelled and Escape hides it,
 * both clearing IsOk. Because App registers it as a singleton, the same instance can be shown
 * again later.
 */
using MahApps.Metro.Controls;

using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace NorsaTra.FloorGenerator.Plugin.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow, IWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        public bool IsOk { get; set; }

        private void MetroWindow_Closing(object sender, CancelEventArgs e)
        {
            IsOk = false;
            // Cancelling keeps the window alive; a closed WPF window cannot be shown again.
            e.Cancel = true;
            Hide();
        }

        private void MetroWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                IsOk = false;
                Hide();
            }
        }

        void IWindow.Hide()
        {
            base.Hide();
        }

        void IWindow.Show()
        {
            base.Show();
        }

        bool? IWindow.ShowDialog()
        {
            return base.ShowDialog();
        }
    }
}
