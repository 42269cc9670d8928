// Stand-in for Prism (Prism.Core, Prism.Wpf, Prism.DryIoc): only what the add-in calls. Its container
// hands on to Microsoft.Extensions.DependencyInjection; classes that are not registered are created
// with ActivatorUtilities.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Microsoft.Extensions.DependencyInjection;
using Prism.Ioc;
using Prism.Regions;
using Prism.Services.Dialogs;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        T Resolve<T>();
    }

    public interface IContainerRegistry
    {
        void Register<TFrom, TTo>() where TTo : TFrom;
        void RegisterSingleton<TFrom, TTo>() where TTo : TFrom;
        void RegisterForNavigation<TView, TViewModel>();
        void RegisterDialog<TView, TViewModel>();
        void RegisterDialogWindow<TWindow>() where TWindow : IDialogWindow;
    }

    internal class PrismContainer : IContainerRegistry, IContainerProvider
    {
        private readonly IServiceCollection _services = new ServiceCollection();
        private IServiceProvider _provider;

        public PrismContainer()
        {
            _services.AddSingleton<IRegionManager>(new RegionManager(this));
            _services.AddSingleton<IDialogService>(new DialogService(this));
            _services.AddSingleton<IContainerProvider>(this);
        }

        internal Dictionary<string, (Type View, Type ViewModel)> Views { get; } = new Dictionary<string, (Type, Type)>();
        internal Type DialogWindowType { get; private set; }

        public void Register<TFrom, TTo>() where TTo : TFrom => _services.AddTransient(typeof(TFrom), typeof(TTo));

        public void RegisterSingleton<TFrom, TTo>() where TTo : TFrom => _services.AddSingleton(typeof(TFrom), typeof(TTo));

        public void RegisterForNavigation<TView, TViewModel>() => Views[typeof(TView).Name] = (typeof(TView), typeof(TViewModel));

        public void RegisterDialog<TView, TViewModel>() => RegisterForNavigation<TView, TViewModel>();

        public void RegisterDialogWindow<TWindow>() where TWindow : IDialogWindow => DialogWindowType = typeof(TWindow);

        internal void Build() => _provider = _services.BuildServiceProvider();

        public T Resolve<T>() => (T)Resolve(typeof(T));

        internal object Resolve(Type type) => ActivatorUtilities.GetServiceOrCreateInstance(_provider, type);

        /// <summary>The view registered under that name, with a new view model as its DataContext.</summary>
        internal FrameworkElement CreateView(string name, out object viewModel)
        {
            var (view, model) = Views[name];
            var element = (FrameworkElement)Resolve(view);
            element.DataContext = viewModel = Resolve(model);
            return element;
        }
    }
}

namespace Prism.DryIoc
{
    public abstract class PrismBootstrapper
    {
        public IContainerProvider Container { get; private set; }

        public void Run()
        {
            var container = new PrismContainer();
            Container = container;
            RegisterTypes(container);
            container.Build();
            CreateShell();
            OnInitialized();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        // Virtual, not abstract: on .NET 10, where WindowsBase has no DependencyObject, App's override
        // can't be matched, and an abstract slot would keep App (and App.AssemblyDirectory) from loading.
        protected virtual DependencyObject CreateShell() => null;

        protected virtual void OnInitialized() { }
    }
}

namespace Prism.Commands
{
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public DelegateCommand(Action<T> execute) => _execute = execute;

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute((T)parameter);
    }

    public class DelegateCommand : DelegateCommand<object>
    {
        public DelegateCommand(Action execute) : base(_ => execute()) { }
    }
}

namespace Prism.Regions
{
    public class NavigationParameters : Dictionary<string, object>
    {
        public T GetValue<T>(string key) => TryGetValue(key, out var value) ? (T)value : default;
    }

    public class NavigationContext
    {
        public NavigationParameters Parameters { get; set; }
    }

    public interface INavigationAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);
    }

    public class Region
    {
        public List<object> ActiveViews { get; } = new List<object>();
    }

    public interface IRegionManager
    {
        Dictionary<string, Region> Regions { get; }
        void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters);
    }

    public class RegionManager : IRegionManager
    {
        private static readonly Dictionary<string, ContentControl> Hosts = new Dictionary<string, ContentControl>();
        private readonly PrismContainer _container;

        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager),
            new PropertyMetadata((d, e) => Hosts[(string)e.NewValue] = (ContentControl)d));

        internal RegionManager(PrismContainer container) => _container = container;

        public Dictionary<string, Region> Regions { get; } = new Dictionary<string, Region>();

        public static void SetRegionName(DependencyObject target, string value) => target.SetValue(RegionNameProperty, value);

        public static string GetRegionName(DependencyObject target) => (string)target.GetValue(RegionNameProperty);

        /// <summary>
        /// Shows the view registered under that name in the control that carries the region name, and
        /// makes it the region's one active view.
        /// </summary>
        public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters)
        {
            var view = _container.CreateView(source, out var viewModel);
            (viewModel as INavigationAware)?.OnNavigatedTo(new NavigationContext { Parameters = navigationParameters });
            if (Hosts.TryGetValue(regionName, out var host))
            {
                host.Content = view;
            }

            if (!Regions.TryGetValue(regionName, out var region))
            {
                Regions[regionName] = region = new Region();
            }

            region.ActiveViews.Clear();
            region.ActiveViews.Add(view);
        }
    }
}

namespace Prism.Services.Dialogs
{
    public enum ButtonResult { None, OK, Cancel }

    public interface IDialogResult
    {
        ButtonResult Result { get; }
    }

    public class DialogResult : IDialogResult
    {
        public DialogResult(ButtonResult result) => Result = result;

        public ButtonResult Result { get; }
    }

    public interface IDialogParameters
    {
        T GetValue<T>(string key);
    }

    public class DialogParameters : NavigationParameters, IDialogParameters { }

    public interface IDialogAware
    {
        string Title { get; }
        event Action<IDialogResult> RequestClose;
        bool CanCloseDialog();
        void OnDialogClosed();
        void OnDialogOpened(IDialogParameters parameters);
    }

    public interface IDialogWindow
    {
        object Content { get; set; }
        Window Owner { get; set; }
        object DataContext { get; set; }
        Style Style { get; set; }
        IDialogResult Result { get; set; }
        event RoutedEventHandler Loaded;
        event EventHandler Closed;
        event System.ComponentModel.CancelEventHandler Closing;
        void Close();
        void Show();
        bool? ShowDialog();
    }

    public interface IDialogService
    {
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    internal class DialogService : IDialogService
    {
        private readonly PrismContainer _container;

        public DialogService(PrismContainer container) => _container = container;

        /// <summary>
        /// Opens the registered dialog view in a dialog window; its view model's RequestClose sets the
        /// result and closes the window, unless CanCloseDialog() refuses.
        /// </summary>
        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            var window = (IDialogWindow)_container.Resolve(_container.DialogWindowType);
            window.Content = _container.CreateView(name, out var viewModel);
            var dialog = (IDialogAware)viewModel;
            window.DataContext = dialog;
            dialog.OnDialogOpened(parameters);

            Action<IDialogResult> requestClose = result =>
            {
                window.Result = result;
                window.Close();
            };
            dialog.RequestClose += requestClose;
            window.Closing += (s, e) => e.Cancel = !dialog.CanCloseDialog();
            window.Closed += (s, e) =>
            {
                dialog.RequestClose -= requestClose;
                dialog.OnDialogClosed();
                callback?.Invoke(window.Result ?? new DialogResult(ButtonResult.None));
            };
            window.ShowDialog();
        }
    }
}
