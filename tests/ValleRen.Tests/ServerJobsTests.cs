using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using NLog.Extensions.Logging;
using TicketQueueServer;
using ValleRen.ActionOutcome.FlowControlStateMachine;
using ValleRen.ActionOutcome.WebClient.JsonWebResponses;
using ValleRen.Contracts.Configuration;
using ValleRen.Contracts.FlowControlStateMachine;
using ValleRen.Contracts.WebClient;
using ValleRen.Services.Services.FlowControlStateMachine;
using static ValleRen.ActionOutcome.FlowControlStateMachine.StateMachineCommand;
using static ValleRen.ActionOutcome.FlowControlStateMachine.StateMachineState;
using static ValleRen.ActionOutcome.FlowControlStateMachine.TransitionAttemptResult;

namespace ValleRen.Tests
{
    /// <summary>
    /// Each job that talks to the server, against the stand-in started on a free loopback port
    /// with queue.json, through the services as App joins them over the shipped appSettings.json.
    /// </summary>
    public class ServerJobsTests : IDisposable
    {
        private readonly WebApplication server;
        /// <summary>
        /// This is the same QueueData object the server's handlers read and change, so tests can
        /// inspect or preset server state directly. The tests expect queue.json to issue ticket 101
        /// first at location 1, then 102.
        /// </summary>
        private readonly QueueData queue;
        private readonly IConfiguration configuration;
        private readonly ServiceProvider services;

        public ServerJobsTests()
        {
            // Port 0 lets the OS choose a free port; after StartAsync, server.Urls holds the bound
            // address with the real port, and the settings are rewritten to that address.
            server = Server.Build(["--urls", "http://127.0.0.1:0", "--data", Path.Combine(AppContext.BaseDirectory, "queue.json")], out queue);
            server.StartAsync().GetAwaiter().GetResult();
            configuration = Settings(server.Urls.First());
            // Built over the rewritten settings, so every URL the services read points at this
            // server.
            services = ServicesTests.Services(configuration);
        }

        public void Dispose()
        {
            services.Dispose();
            server.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        /// <summary>
        /// The shipped appSettings.json with its URLs pointed at the given address.
        /// </summary>
        internal static IConfiguration Settings(string baseUrl)
        {
            // Only that exact base text is replaced, so a URL in appSettings.json written any
            // other way keeps its old address.
            var json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appSettings.json")).Replace("http://localhost:5080", baseUrl);
            return new ConfigurationBuilder().AddJsonStream(new MemoryStream(Encoding.UTF8.GetBytes(json))).Build();
        }

        /// <summary>
        /// Binds a listener to port 0 to learn a free loopback port, then stops it, so nothing
        /// listens there. Tests use such a port for a server that never answers and for a display
        /// that is down.
        /// </summary>
        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Casts to the concrete StateMachine so tests can read State. LoadMachine must come first,
        /// since before it only closing is answered (see ServicesTests).
        /// </summary>
        internal static StateMachine Machine(IServiceProvider services, int locationId, int counterId)
        {
            var machine = (StateMachine)services.GetRequiredService<IStateMachine>();
            machine.LoadMachine(locationId, counterId);
            return machine;
        }

        /// <summary>
        /// Sends one command, asserts both the result and the resulting state, and returns the
        /// response so callers can check its Body.
        /// </summary>
        private static StateMachineResponse Step(StateMachine machine, StateMachineCommand command, TransitionAttemptResult result, StateMachineState state)
        {
            var response = machine.MoveNextState(command);
            Assert.Equal(result, response.Result);
            Assert.Equal(state, machine.State);
            return response;
        }

        /// <summary>
        /// Single throws unless exactly one ticket with that id exists across all locations.
        /// </summary>
        private Ticket Ticket(int id) => queue.Locations.SelectMany(l => l.Tickets).Single(t => t.Id == id);

        [Fact]
        public async Task LocationsAndCounters_DownloadThroughTheConfiguredUrls()
        {
            var web = services.GetRequiredService<IWebClient>();
            var config = services.GetRequiredService<IConfigProvider>();

            var locations = await web.GetAsync<LocationsWebResponse>(config.GetLocationsUrl);
            // The counters URL carries a {location_id} placeholder, which is filled in here; the
            // stub echoes the id back as the string 1 on each counter.
            var counters = await web.GetAsync<List<Counter>>(config.GetCountersUrl.Replace("{location_id}", "1"));

            Assert.Equal(["CJ01", "BV01"], locations.Locations.Select(l => l.LocationCode));
            Assert.Equal(new int?[] { 11, 12 }, counters.Select(c => c.CounterId));
            Assert.All(counters, c => Assert.Equal("1", c.LocationId));
        }

        [Fact]
        public void NextTicket_StartWork_Finalize()
        {
            var machine = Machine(services, 1, 11);

            // Ticket 101 is the first Issued ticket at location 1, so the stub marks it
            // WaitingForClient for counter 11 and returns it.
            var next = Step(machine, MoveToNextTicket, UrmatorulBon_Get_Ok, WaitingForClient);
            Assert.Equal("A001", ((NextTicketRoot)next.Body).TicketNo);
            Step(machine, StartWorkingOnTicket, IncepeLucrul_Post_Ok, TicketWorkInProgress);
            Assert.Equal("InProgress", Ticket(101).Status);
            Step(machine, FinalizedTicket, BonFinalizat_Post_Ok, StandBy);

            // Finalizing posts the Finalized status and returns the machine to StandBy.
            Assert.Equal("Finalized", Ticket(101).Status);
        }

        [Fact]
        public void CancelAndClientNotPresented_GoBackToStandBy()
        {
            var machine = Machine(services, 1, 11);

            Step(machine, MoveToNextTicket, UrmatorulBon_Get_Ok, WaitingForClient);
            Step(machine, StartWorkingOnTicket, IncepeLucrul_Post_Ok, TicketWorkInProgress);
            Step(machine, CancelTicket, AnuleazaBon_Post_Ok, StandBy);
            // Ticket 101 is now InComplete, so the stub no longer counts it as held and hands out
            // 102, the next Issued ticket.
            Step(machine, MoveToNextTicket, UrmatorulBon_Get_Ok, WaitingForClient);
            Step(machine, ClientNotPresented, ClientNeprezentat_Post_Ok, StandBy);

            // Cancel maps to InComplete, and client-not-presented maps to NotPresented.
            Assert.Equal(["InComplete", "NotPresented"], new[] { Ticket(101).Status, Ticket(102).Status });
        }

        [Fact]
        public void Break_ThenNextTicketFromTheBreak()
        {
            var machine = Machine(services, 1, 11);
            var counter = queue.Location(1).Counters.Single(c => c.CounterId == 11);

            // The pause call sets OnBreak on the stub's counter and returns the location's display
            // list, which the test expects to hold two entries.
            var pauza = Step(machine, MoveCounterOnBreak, Pauza_Get_Ok, CounterBreak);
            Assert.Equal(2, ((PauzaWebResponse)pauza.Body).Displays.Count);
            Assert.True(counter.OnBreak);

            // A command the break state does not take is refused with ExpectedUrmatorulBon and
            // leaves the machine in CounterBreak.
            Step(machine, FinalizedTicket, ExpectedUrmatorulBon, CounterBreak);
            // Taking the next ticket ends the break: the stub clears OnBreak and assigns ticket
            // 101 to counter 11.
            Step(machine, MoveToNextTicket, UrmatorulBon_Get_Ok, WaitingForClient);
            Assert.False(counter.OnBreak);
            Assert.Equal(("WaitingForClient", 11), (Ticket(101).Status, Ticket(101).CounterId));
            Step(machine, StartWorkingOnTicket, IncepeLucrul_Post_Ok, TicketWorkInProgress);
        }

        [Theory]
        [InlineData("WaitingForClient", BonPrecedent_waitingForClient_Get_Ok, WaitingForClient)]
        [InlineData("InProgress", BonPrecedent_inProgress_Get_Ok, TicketWorkInProgress)]
        public void HeldTicket_ComesBackInTheStateItsStatusGives(string status, TransitionAttemptResult result, StateMachineState state)
        {
            // Presets ticket 102 as held by counter 11. The stub checks held tickets before Issued
            // ones, so 102 comes back with status 207 even though 101 is still Issued.
            Ticket(102).Status = status;
            Ticket(102).CounterId = 11;

            // For example, status InProgress gives BonPrecedent_inProgress_Get_Ok, and the machine
            // resumes in TicketWorkInProgress rather than WaitingForClient.
            var response = Step(Machine(services, 1, 11), MoveToNextTicket, result, state);

            Assert.Equal(102, ((NextTicketRoot)response.Body).Id);
        }

        [Fact]
        public async Task HeldTicketOfAnotherStatus_IsAnErrorAndStaysInStandBy()
        {
            // A separate one-route server answers the next-ticket call with 207 and a held ticket
            // whose status, Finalized, matches no state. await using stops it when the test ends.
            await using var other = WebApplication.Create(["--urls", "http://127.0.0.1:0"]);
            other.MapPost("/tickets/next", () => Results.Json(new { id = 102, status = "Finalized" }, statusCode: 207));
            await other.StartAsync();
            using var held = ServicesTests.Services(Settings(other.Urls.First()));

            // The machine reports UrmatorulBon_Get_Error and does not leave StandBy.
            Step(Machine(held, 1, 11), MoveToNextTicket, UrmatorulBon_Get_Error, StandBy);
        }

        [Fact]
        public void EmptyQueueStaysInStandBy_SilentServerGivesNuExistaBonuriEmise()
        {
            // The test expects location 2 to have no Issued or held ticket for counter 21, so the
            // stub answers 209. The machine reports that as
            // UrmatorulBon_Get_AsteaptaOperatiuneaCurenta and stays in StandBy.
            Step(Machine(services, 2, 21), MoveToNextTicket, UrmatorulBon_Get_AsteaptaOperatiuneaCurenta, StandBy);

            // Settings point at a free port where nothing listens; the failed request comes back
            // as NuExistaBonuriEmise, and the state is not checked.
            using var silent = ServicesTests.Services(Settings($"http://127.0.0.1:{FreePort()}"));
            Assert.Equal(NuExistaBonuriEmise, Machine(silent, 1, 11).MoveNextState(MoveToNextTicket).Result);
        }

        [Fact]
        public void Closing_AllowedInStandBy_RefusedWithATicket()
        {
            var machine = Machine(services, 1, 11);

            // Closing is allowed only with no ticket at the counter; WaitingForClient and
            // TicketWorkInProgress both refuse it. These checks call MoveNextState directly, so
            // the state is not asserted for them.
            Assert.Equal(AplicatiaSePoateInchideNuExistaBonInLucru, machine.MoveNextState(CloseTheApplication).Result);
            Step(machine, MoveToNextTicket, UrmatorulBon_Get_Ok, WaitingForClient);
            Assert.Equal(AplicatiaNuSePoateInchideExistaBonInLucru, machine.MoveNextState(CloseTheApplication).Result);
            Step(machine, StartWorkingOnTicket, IncepeLucrul_Post_Ok, TicketWorkInProgress);
            Assert.Equal(AplicatiaNuSePoateInchideExistaBonInLucru, machine.MoveNextState(CloseTheApplication).Result);
        }

        [Fact]
        public void DisplayMessages_PingEachDisplayOfATicket_ReportTheOneThatDoesNotAnswer()
        {
            // The stub passes an absolute URL through unchanged but turns plain display names into
            // its own /display/name route. So the test expects the two named displays to answer
            // and this one to refuse connections.
            var down = $"http://127.0.0.1:{FreePort()}/display/down";
            queue.Location(1).Displays.Add(down);
            // The ticket reply carries the location's display list, now three entries, and these
            // are what get pinged.
            var ticket = (NextTicketRoot)Machine(services, 1, 11).MoveNextState(MoveToNextTicket).Body;

            services.GetRequiredService<IDisplayMessagesWebClient>()
                .SendDisplayMessage(ticket.Displays, "1", services.GetRequiredService<IConfigProvider>().NotificationDisplayUrl);

            // The pings may finish after SendDisplayMessage returns. So the test polls for up to
            // ten seconds, locking queue as the server's handlers do, until both answering
            // displays were pinged and a report arrived.
            Assert.True(SpinWait.SpinUntil(() => { lock (queue) return queue.Pings.Count == 2 && queue.Reports.Count > 0; }, TimeSpan.FromSeconds(10)));
            // A short pause lets any extra ping or duplicate report arrive before the exact-count
            // checks below.
            Thread.Sleep(300);
            Assert.All(queue.Pings.Values, pings => Assert.Equal(1, pings));
            var report = Assert.Single(queue.Reports);
            // The report names location 1 and the URL that did not answer, with a non-empty error
            // message.
            Assert.Equal(("1", down), (report.LocationId, report.Url));
            Assert.NotEmpty(report.ErrorMessage);
        }

        [Fact]
        public void Logging_ReachesTheNLogTargetOfTheSettings()
        {
            var logFile = Path.Combine(AppContext.BaseDirectory, "ValleRen.log");
            // Removes an earlier run's log so the check below sees only this test's output.
            File.Delete(logFile);
            // NLog is configured from the same settings at Trace level, in place of the logging
            // with no providers that ServicesTests.Services sets up by default.
            using var logged = ServicesTests.Services(configuration, b => b.ClearProviders().SetMinimumLevel(LogLevel.Trace).AddNLog(configuration));

            Machine(logged, 1, 11).MoveNextState(MoveToNextTicket);
            // Flushes NLog so buffered entries reach the file before it is read.
            NLog.LogManager.Flush();

            // The settings' NLog target is expected to write ValleRen.log into the test output
            // folder.
            Assert.Contains("Locatie:1 ghiseu:11 Preluare bon", File.ReadAllText(logFile));
        }
    }
}
