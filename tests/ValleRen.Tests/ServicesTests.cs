/*
 * Checks single services from the app's infrastructure registrations without a server: the message
 * bus, the animator, the configuration provider, and the state machine before and after loading.
 * The two Services helpers build a provider the same way the server tests do. One builds from an
 * in-memory dictionary of settings; the other builds from a given IConfiguration, with optional
 * logging setup. An empty dictionary gives a provider with no settings, so any URL the services
 * read throws.
 */
using System.Configuration;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using ValleRen.ActionOutcome.FlowControlStateMachine;
using ValleRen.ActionOutcome.OpacityAnimator;
using ValleRen.Contracts.Animator;
using ValleRen.Contracts.Configuration;
using ValleRen.Contracts.FlowControlStateMachine;
using ValleRen.Contracts.Messenger;
using ValleRen.Services.Extensions;
using ValleRen.Services.Messenger.Messages;
using ValleRen.Services.Services.FlowControlStateMachine;

namespace ValleRen.Tests
{
    public class ServicesTests
    {
        /// <summary>
        /// The services as App registers them, over the given settings.
        /// </summary>
        internal static ServiceProvider Services(Dictionary<string, string?> settings) =>
            Services(new ConfigurationBuilder().AddInMemoryCollection(settings).Build());

        /// <summary>
        /// With no logging action, AddLogging gets an empty setup, so loggers resolve but have no
        /// provider to write to. The configuration is registered as a singleton for the
        /// infrastructure services to read.
        /// </summary>
        internal static ServiceProvider Services(IConfiguration configuration, Action<ILoggingBuilder>? logging = null)
        {
            return new ServiceCollection()
                .AddLogging(logging ?? (_ => { }))
                .AddSingleton(configuration)
                .AddInfrastructureServices()
                .BuildServiceProvider();
        }

        [Fact]
        public void MessageBus_HearsEachChannelOnceInRegistrationOrder()
        {
            var bus = Services([]).GetRequiredService<IMessageBus>();
            var heard = new List<string>();
            Action<BaseActionMessage> first = m => heard.Add("first");
            bus.RegisterChannel(first);
            bus.RegisterChannel(m => heard.Add("second"));
            // Registering the same delegate a second time adds nothing: the broadcast below
            // reaches first once and second once, in the order they were first registered.
            bus.RegisterChannel(first);

            bus.BroadcastMessage(new PresentLocationsCountersLoaderMessage());

            Assert.Equal(["first", "second"], heard);
        }

        [Theory]
        [InlineData(AnimatorAction.Show)]
        [InlineData(AnimatorAction.Hide)]
        public void Animator_MovesOpacityOneWayThenCallsBackOnce(AnimatorAction direction)
        {
            var animator = Services([]).GetRequiredService<IAnimator>();
            var opacities = new List<double>();
            var stepsAtCallback = new List<int>();
            using var done = new ManualResetEventSlim();

            // Collects each opacity value and, when the trigger callback runs, records how many
            // values had been reported by then.
            animator.Animate(direction, opacities.Add, () => { stepsAtCallback.Add(opacities.Count); done.Set(); });

            // The callback can come after Animate returns, so the test waits up to ten seconds. A
            // short sleep then lets late values or a second callback show up before the asserts.
            Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
            Thread.Sleep(50);
            // Exactly one callback, coming after exactly 100 opacity values.
            Assert.Equal([100], stepsAtCallback);
            // Show must report values in ascending order and Hide in descending order; the next
            // check also requires the last value to differ from the first.
            var expected = direction == AnimatorAction.Show ? opacities.Order() : opacities.OrderDescending();
            Assert.Equal(expected, opacities);
            Assert.True(direction == AnimatorAction.Show ? opacities[^1] > opacities[0] : opacities[^1] < opacities[0]);
        }

        [Fact]
        public void ConfigProvider_MissingKeyThrows()
        {
            var config = Services(new() { ["GetLocationsUrl"] = "http://localhost/locations" }).GetRequiredService<IConfigProvider>();

            Assert.Equal("http://localhost/locations", config.GetLocationsUrl);
            // Resolving the provider succeeds; the missing counters key throws only when its
            // property is read.
            Assert.Throws<ConfigurationErrorsException>(() => config.GetCountersUrl);
        }

        [Fact]
        public void StateMachine_BeforeLoadOnlyClosingIsAnswered()
        {
            var machine = Services([]).GetRequiredService<IStateMachine>();

            // Every command except closing must throw exactly Exception, not a subtype, because
            // Assert.Throws checks the exact type.
            foreach (var command in Enum.GetValues<StateMachineCommand>().Where(c => c != StateMachineCommand.CloseTheApplication))
            {
                Assert.Throws<Exception>(() => machine.MoveNextState(command));
            }
            Assert.Equal(TransitionAttemptResult.AplicatiaSePoateInchideNuExistaBonInLucru,
                machine.MoveNextState(StateMachineCommand.CloseTheApplication).Result);
        }

        [Fact]
        public void StateMachine_RefusesACommandTheStateDoesNotTake()
        {
            var machine = (StateMachine)Services([]).GetRequiredService<IStateMachine>();
            machine.LoadMachine(1, 11);

            // With no settings, any URL read would throw, so this passes only if loading and
            // refusing a command need no server URL.
            var response = machine.MoveNextState(StateMachineCommand.FinalizedTicket);

            // Finalizing in StandBy is refused with ExpectedUrmatorulBon, and the state does not
            // change.
            Assert.Equal(TransitionAttemptResult.ExpectedUrmatorulBon, response.Result);
            Assert.Equal(StateMachineState.StandBy, machine.State);
        }
    }
}
