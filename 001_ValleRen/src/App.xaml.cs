/*
 * Starts the WPF application by building a generic host with file-based configuration, registered
 * services and NLog logging, then resolving the main window and view models from that host. The
 * main window gets the main view model and is shown with its three named child controls collapsed.
 * Only after the window raises ContentRendered does each child get its own view model as
 * DataContext and become visible. Unhandled exceptions on the UI dispatcher go to an NLog logger
 * created in the constructor.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using NLog.Extensions.Logging;
using ValleRen.Contracts.Mvvm.ViewModels;
using ValleRen.Contracts.Mvvm.Views;
using ValleRen.Converters;
using ValleRen.Extensions;
using ValleRen.Mvvm.ViewModels;
using ValleRen.Mvvm.Views;
using ValleRen.Services.Extensions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ValleRen
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private readonly NLog.Logger Logger;

        /// <summary>
        /// Resolved in SetStartingWindowAndRunApp; the controls stay null if the XAML has no
        /// element with the looked-up name.
        /// </summary>
        private IMainWindow? mainWindow;
        private IMainViewModel? mainViewModel;
        private LocationCounterLoader? locationCounterLoader;
        private LocationCounterSelector? locationCounterSelector;
        private TicketProcessor? ticketProcessor;
        private ILocationCounterLoaderViewModel? locationCounterLoaderViewModel;
        private ILocationCounterSelectorViewModel? locationCounterSelectorViewModel;
        private ITicketProcessorViewModel? ticketProcessorViewModel;

        public App()
        {
            this.Logger = NLog.LogManager.GetCurrentClassLogger();
            DispatcherUnhandledException += App_DispatcherUnhandledException;

        }

        /// <summary>
        /// Built once in BuildApplicationHost; static so code outside this class can reach the
        /// service provider through App.Host.
        /// </summary>
        public static IHost? Host { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Set application resources.
            // Allows everything to initialize properly.
            Application.Current.Resources["BoolToVisibilityConverter"] = new BoolToVisibilityConverter();

            // Order matters: the host must exist before services are resolved from it, and both
            // steps run before base.OnStartup raises the Startup event.
            BuildApplicationHost();
            SetStartingWindowAndRunApp();

            base.OnStartup(e);
        }

        private void BuildApplicationHost()
        {
            Host = new HostBuilder()
            .ConfigureAppConfiguration((context, configurationBuilder) =>
            {
                // Configuration sources come from the AddFileConfiguration extension and reach
                // later stages as context.Configuration, which NLog reads below.
                configurationBuilder.AddFileConfiguration().Build();

            })
            .ConfigureServices((hostContext, services) =>
                {
                    services.AddInfrastructureServices()
                            .AddWpfWindows()
                            .AddViewModels();
                })
                .ConfigureLogging((context, loggingBuilder) =>
                {
                    // Removes default providers so NLog is the only sink, and sets Trace as the
                    // floor so level filtering is left to NLog's own rules.
                    loggingBuilder.ClearProviders();
                    loggingBuilder.SetMinimumLevel(Microsoft.Extensions.Logging.LogLevel.Trace);

                    loggingBuilder.AddNLog(context.Configuration);
                })
                .Build();
        }

        private void SetStartingWindowAndRunApp()
        {
            // Set the window.
            mainWindow = Host?.Services.GetService<IMainWindow>();
            mainViewModel = Host?.Services.GetService<IMainViewModel>();
            locationCounterLoaderViewModel = Host?.Services.GetService<ILocationCounterLoaderViewModel>();
            locationCounterSelectorViewModel = Host?.Services.GetService<ILocationCounterSelectorViewModel>();
            ticketProcessorViewModel = Host?.Services.GetService<ITicketProcessorViewModel>();

            if (mainWindow is not null)
            {
                // Throws InvalidCastException if the registered IMainWindow is not a MainWindow.
                MainWindow window = (MainWindow)mainWindow;

                window.DataContext = mainViewModel;

                // Child controls are looked up by their XAML names; a missing name yields null.
                locationCounterLoader = (LocationCounterLoader?)window.FindName("Loader");
                locationCounterSelector = (LocationCounterSelector?)window.FindName("Selector");
                ticketProcessor = (TicketProcessor?)window.FindName("TicketProcessor");

                window.Show();

                // ContentRendered is raised only after the window's content has been rendered,
                // later than Show, so subscribing here still catches it.
                window.ContentRendered += App_ContentRendered;
            }
            else
            {
                // Reached when no IMainWindow is registered in the host.
                throw new Exception("The application cannot start");
            }

            // Hide all components until the root window is rendered.
            locationCounterLoader.Visibility = Visibility.Collapsed;
            locationCounterSelector.Visibility = Visibility.Collapsed;
            ticketProcessor.Visibility = Visibility.Collapsed;
        }

        #region [Event Handlers]

        /// <summary>
        /// Runs after the first render of the main window; it binds each child to its view model
        /// before revealing it, so no child appears without a DataContext.
        /// </summary>
        private void App_ContentRendered(object? sender, EventArgs e)
        {
            if (locationCounterLoader is null
                || locationCounterSelector is null
                || ticketProcessor is null)
            {
                throw new Exception("The application cannot start");
            }

            locationCounterLoaderViewModel = Host?.Services.GetService<ILocationCounterLoaderViewModel>();
            locationCounterSelectorViewModel = Host?.Services.GetService<ILocationCounterSelectorViewModel>();
            ticketProcessorViewModel = Host?.Services.GetService<ITicketProcessorViewModel>();

            locationCounterLoader.DataContext = locationCounterLoaderViewModel;
            locationCounterSelector.DataContext = locationCounterSelectorViewModel;
            ticketProcessor.DataContext = ticketProcessorViewModel;

            // Show the views if everything is okay.
            locationCounterLoader.Visibility = Visibility.Visible;
            locationCounterSelector.Visibility = Visibility.Visible;
            ticketProcessor.Visibility = Visibility.Visible;
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Logs the full exception text at error level; e.Handled is not changed here.
            Logger.Error($"Exception:{e.Exception} ");
        }

        #endregion [Event Handlers]
    }
}
