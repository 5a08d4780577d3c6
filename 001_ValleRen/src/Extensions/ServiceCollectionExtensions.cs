/*
 * Registers the main window and four view models in the dependency injection container as
 * singletons, so each container hands out one shared instance of each type. Both methods return
 * the same collection so the calls can be chained.
 */
using Microsoft.Extensions.DependencyInjection;
using ValleRen.Contracts.Mvvm.ViewModels;
using ValleRen.Contracts.Mvvm.Views;
using ValleRen.Mvvm.ViewModels;
using ValleRen.Mvvm.Views;

namespace ValleRen.Extensions
{
    internal static class ServiceCollectionExtensions
    {
        internal static IServiceCollection AddWpfWindows(this IServiceCollection services)
        {
            //Singleton Windows
            services.AddSingleton<IMainWindow, MainWindow>();

            return services;
        }

        internal static IServiceCollection AddViewModels(this IServiceCollection services)
        {
            services.AddSingleton<IMainViewModel, MainViewModel>();
            services.AddSingleton<ILocationCounterLoaderViewModel, LocationCounterLoaderViewModel>();
            services.AddSingleton<ILocationCounterSelectorViewModel, LocationCounterSelectorViewModel>();
            // As a singleton, the ticket processor runs its constructor once per container, so its
            // message bus listener is registered only once.
            services.AddSingleton<ITicketProcessorViewModel, TicketProcessorViewModel>();

            return services;
        }
    }
}
