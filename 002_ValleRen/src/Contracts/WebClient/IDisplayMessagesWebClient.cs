/*
 * Pings each display URL and reports failures to the error URL.
 */
namespace ValleRen.Contracts.WebClient
{
    public interface IDisplayMessagesWebClient
    {
        void SendDisplayMessage(List<string> displayUrls, string locationId, string displayErrorUrl);
    }
}
