/*
 * Supplies the server URLs the client calls; a missing setting throws
 * ConfigurationErrorsException, as the tests show.
 */
namespace ValleRen.Contracts.Configuration
{
    public interface IConfigProvider
    {
        string GetLocationsUrl { get; }
        string GetCountersUrl { get; }
        string GetNextTicketUrl { get; }
        string SetTicketStatusUrl { get; }
        string PauzaUrl { get; }
        string NotificationDisplayUrl { get; }
    }
}
