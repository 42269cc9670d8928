/*
 * Hosts Prism dialogs, registered in App through RegisterDialogWindow. Each IDialogWindow member
 * is implemented explicitly and forwards to the matching base-class member, so these members are
 * reached only through the interface. Result holds the outcome of the dialog shown in the window.
 */
using Prism.Services.Dialogs;

using System.Windows;

namespace NorsaTra.FloorGenerator.Plugin.Views
{
    /// <summary>
    /// Interaction logic for DialogWindow.xaml
    /// </summary>
    public partial class DialogWindow : IDialogWindow
    {
        public DialogWindow()
        {
            InitializeComponent();
        }
        public IDialogResult Result { get; set; }
        /// <summary>
        /// Setting Content through the interface replaces the window's content with the dialog
        /// view.
        /// </summary>
        object IDialogWindow.Content
        {
            get => base.Content;
            set => base.Content = value;
        }
        void IDialogWindow.Close()
        {
            base.Close();
        }

        Window IDialogWindow.Owner
        {
            get => base.Owner;
            set => base.Owner = value;
        }

        void IDialogWindow.Show()
        {
            base.Show();
        }

        bool? IDialogWindow.ShowDialog()
        {
            return base.ShowDialog();
        }

        object IDialogWindow.DataContext
        {
            get => base.DataContext;
            set => base.DataContext = value;
        }

        /// <summary>
        /// Subscriptions and removals made through the interface land on the base events, so
        /// handlers can be detached the same way they were attached.
        /// </summary>
        event RoutedEventHandler IDialogWindow.Loaded
        {
            add => base.Loaded += value;
            remove => base.Loaded -= value;
        }

        event System.EventHandler IDialogWindow.Closed
        {
            add => base.Closed += value;
            remove => base.Closed -= value;
        }

        event System.ComponentModel.CancelEventHandler IDialogWindow.Closing
        {
            add => base.Closing += value;
            remove => base.Closing -= value;
        }

        System.Windows.Style IDialogWindow.Style
        {
            get => base.Style;
            set => base.Style = value;
        }
    }
}
