/*
 * Gets or posts JSON into T, which needs a parameterless constructor.
 */
namespace ValleRen.Contracts.WebClient
{
    public interface IWebClient
    {
        Task<T> GetAsync<T>(string url) where T : new();
        Task<T> PostAsync<T>(string url, string jsonData) where T : new();
    }
}
