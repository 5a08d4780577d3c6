// Stands in for the ticket-queue server, which cannot be had here. It answers the six URLs of
// 001_ValleRen/appSettings.json from an in-memory state loaded from a JSON data file (a path
// relative to this folder, where dotnet run starts it):
//   dotnet run --project stubs/TicketQueueServer -- --urls http://127.0.0.1:5080 --data data.json
using System.Text.Json;

namespace TicketQueueServer
{
    public static class Server
    {
        public static void Main(string[] args) => Build(args, out _).Run();

        /// <summary>
        /// Builds the server over the data file given with --data, and hands out the state it serves.
        /// </summary>
        public static WebApplication Build(string[] args, out QueueData queue)
        {
            var builder = WebApplication.CreateBuilder(args);
            var json = new JsonSerializerOptions(JsonSerializerDefaults.Web) { PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower };
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = json.PropertyNamingPolicy);
            var data = queue = JsonSerializer.Deserialize<QueueData>(File.ReadAllText(builder.Configuration["data"]!), json)!;
            var app = builder.Build();

            app.MapGet("/locations", () => new { locations = data.Locations.Select(l => new { l.Id, l.LocationCode, l.LocationCounty }) });

            app.MapGet("/locations/{locationId}/counters", (int locationId) =>
                data.Location(locationId).Counters.Select(c => new { c.CounterId, c.CounterNumber, LocationId = locationId.ToString() }));

            app.MapPost("/tickets/next", (NextTicketRequest body, HttpRequest request) =>
            {
                lock (data)
                {
                    var location = data.Location(body.LocationId);
                    var held = location.Tickets.FirstOrDefault(t => t.CounterId == body.CounterId && t.Status is Ticket.WaitingForClient or Ticket.InProgress);
                    if (held is not null)
                    {
                        return Results.Json(data.Reply(location, held, request), statusCode: 207);
                    }
                    var next = location.Tickets.FirstOrDefault(t => t.Status == Ticket.Issued);
                    if (next is null)
                    {
                        return Results.Json(new { message = "Nu există bonuri emise" }, statusCode: 209);
                    }
                    next.Status = Ticket.WaitingForClient;
                    next.CounterId = body.CounterId;
                    location.Counters.First(c => c.CounterId == body.CounterId).OnBreak = false;
                    return Results.Json(data.Reply(location, next, request));
                }
            });

            // InComplete, Finalized and NotPresented free the counter, which holds only a ticket
            // that is WaitingForClient or InProgress.
            app.MapPost("/tickets/status", (StatusRequest body) =>
            {
                lock (data)
                {
                    var ticket = data.Locations.SelectMany(l => l.Tickets).FirstOrDefault(t => t.Id.ToString() == body.TicketId);
                    if (ticket is null)
                    {
                        return Results.NotFound();
                    }
                    ticket.Status = body.Status;
                    return Results.Json(new { ticket.Id, ticket.Status });
                }
            });

            app.MapGet("/pauza/{locationId}/{counterId}", (int locationId, int counterId, HttpRequest request) =>
            {
                lock (data)
                {
                    var location = data.Location(locationId);
                    location.Counters.First(c => c.CounterId == counterId).OnBreak = true;
                    return new { displays = data.DisplayUrls(location, request) };
                }
            });

            app.MapGet("/display/{name}", (string name) =>
            {
                lock (data)
                {
                    data.Pings[name] = data.Pings.GetValueOrDefault(name) + 1;
                    return new { display = name, pings = data.Pings[name] };
                }
            });

            app.MapPost("/displays/notification", (DisplayReport report) =>
            {
                lock (data)
                {
                    data.Reports.Add(report);
                    return new { reports = data.Reports.Count };
                }
            });

            return app;
        }
    }

    public record NextTicketRequest(int LocationId, int CounterId);

    public record StatusRequest(string? TicketId, string? Status);

    public record DisplayReport(string LocationId, string Url, string ErrorMessage);

    public class QueueData
    {
        public string WaitingTimeToNotPresentedSeconds { get; set; } = "180";
        public List<Operation> Operations { get; set; } = [];
        public List<QueueLocation> Locations { get; set; } = [];
        public Dictionary<string, int> Pings { get; } = [];
        public List<DisplayReport> Reports { get; } = [];

        public QueueLocation Location(int id) => Locations.First(l => l.Id == id);

        /// <summary>
        /// A display named by a plain name lives on this server, at the address it was reached at.
        /// </summary>
        public List<string> DisplayUrls(QueueLocation location, HttpRequest request) =>
            location.Displays.Select(d => Uri.IsWellFormedUriString(d, UriKind.Absolute) ? d : $"{request.Scheme}://{request.Host}/display/{d}").ToList();

        /// <summary>
        /// The ticket as the program reads it; operation_count is how many tickets of that
        /// operation still wait.
        /// </summary>
        public Dictionary<string, object?> Reply(QueueLocation location, Ticket ticket, HttpRequest request) => new()
        {
            ["id"] = ticket.Id,
            ["ticket_no"] = ticket.TicketNo,
            ["location_id"] = location.Id,
            ["location_code"] = location.LocationCode,
            ["operation_id"] = ticket.OperationId,
            ["operation_lang"] = Operations.FirstOrDefault(o => o.Id == ticket.OperationId),
            ["operation_count"] = location.Tickets.Count(t => t.OperationId == ticket.OperationId && t.Status == Ticket.Issued),
            ["counter_id"] = ticket.CounterId,
            ["counter_number"] = location.Counters.FirstOrDefault(c => c.CounterId == ticket.CounterId)?.CounterNumber,
            ["status"] = ticket.Status,
            ["IsReserved"] = ticket.BookingDate is null ? "no" : "yes",
            ["cui"] = ticket.Cui,
            ["cnp"] = ticket.Cnp,
            ["waiting_time_to_not_presented_seconds"] = WaitingTimeToNotPresentedSeconds,
            ["booking_date"] = ticket.BookingDate,
            ["booking_time"] = ticket.BookingTime,
            ["displays"] = DisplayUrls(location, request),
        };
    }

    public class Operation
    {
        public int Id { get; set; }
        public string? Ro { get; set; }
        public string? En { get; set; }
        public string? Hu { get; set; }
        public string? De { get; set; }
    }

    public class QueueLocation
    {
        public int Id { get; set; }
        public string? LocationCode { get; set; }
        public string? LocationCounty { get; set; }
        public List<QueueCounter> Counters { get; set; } = [];
        public List<string> Displays { get; set; } = [];
        /// <summary>
        /// In issue order.
        /// </summary>
        public List<Ticket> Tickets { get; set; } = [];
    }

    public class QueueCounter
    {
        public int CounterId { get; set; }
        public string? CounterNumber { get; set; }
        public bool OnBreak { get; set; }
    }

    public class Ticket
    {
        public const string Issued = "Issued", WaitingForClient = "WaitingForClient", InProgress = "InProgress";

        public int Id { get; set; }
        public string? TicketNo { get; set; }
        public int OperationId { get; set; }
        public string? Cui { get; set; }
        public string? Cnp { get; set; }
        public string? BookingDate { get; set; }
        public string? BookingTime { get; set; }
        public string? Status { get; set; } = Issued;
        public int? CounterId { get; set; }
    }
}
