/*
 * Registers the service layer's implementations in a dependency injection container, one
 * implementation per contract, and returns the same collection so calls can be chained.
 */
using Microsoft.Extensions.DependencyInjection;
using ValleRen.Contracts.Animator;
using ValleRen.Contracts.Configuration;
using ValleRen.Contracts.FlowControlStateMachine;
using ValleRen.Contracts.Messenger;
using ValleRen.Contracts.WebClient;
using ValleRen.Services.Configuration;
using ValleRen.Services.Messenger;
using ValleRen.Services.OpacityAnimator;
using ValleRen.Services.Services.FlowControl;
using ValleRen.Services.Services.FlowControlStateMachine;
using ValleRen.Services.Services.WebClient;

namespace ValleRen.Services.Extensions
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddInfrastructureServices(this IServiceCollection services)
        {
            // All seven are singletons, so the ticket id held by TicketHandler and the URLs cached
            // by ConfigProvider are shared by every consumer; TicketHandler also needs an ILogger
            // from the container.
            services.AddSingleton<IStateMachine, StateMachine>()
                .AddSingleton<ITicketHandler, TicketHandler>()
                .AddSingleton<IWebClient, IxridexWebClient>()
                .AddSingleton<IDisplayMessagesWebClient, DisplayMessagesWebClient>()
                .AddSingleton<IAnimator, Animator>()
                .AddSingleton<IMessageBus, MessageBus>()
                .AddSingleton<IConfigProvider, ConfigProvider>();

            return services;
        }
    }
}
