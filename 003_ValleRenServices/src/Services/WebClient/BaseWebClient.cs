/*
 * Gives the JSON clients shared GET and POST helpers. Each call opens its own HttpClient with an
 * Accept of application/json, reads the body as a string and deserializes it into T with
 * System.Text.Json, whatever the status code. An empty body or any exception is logged and turned
 * into a T built with its single-string constructor, so callers receive errors as data. If T has
 * no such constructor, the call returns default(T). PostAsync also copies the HTTP status code
 * into a NextTicketRoot result.
 */
using Microsoft.Extensions.Logging;
using ValleRen.ActionOutcome.WebClient.JsonWebResponses;
using ValleRen.ActionOutcome.WebClient.WebResponses;
using ValleRen.Contracts.WebClient;
using ValleRen.Services.Services.FlowControl.PostBody;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace ValleRen.Services.Services.WebClient
{
    public class BaseWebClient
    {
        /// <summary>
        /// Serves both as the Accept header and as the content type of the POST body.
        /// </summary>
        protected const string header = "application/json";
        private readonly ILogger<BaseWebClient> logger;

        protected BaseWebClient(ILogger<BaseWebClient> logger)
        {
            this.logger = logger;
        }

        public async Task<T> GetAsync<T>(string url) where T : new()
        {
            var result = default(T);
            try
            {
                // A new client for each call, disposed when the try block ends.
                using var client = new HttpClient();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(header));
                var response = client.GetAsync(url).GetAwaiter().GetResult();
                var content = await response.Content.ReadAsStringAsync();
                // Any non-empty body goes to the deserializer; JSON that does not parse throws and
                // is handled by the general catch below.
                if (!string.IsNullOrEmpty(content))
                {
                    result = JsonSerializer.Deserialize<T>(content);
                    return result;
                }

                var errorMessage = "Bad response from server";
                logger.LogError(errorMessage);
                // Holds only where T has a public constructor taking the error alone, as
                // WebRequestResponse has; every other T returns null.
                if (typeof(T).GetConstructor([typeof(string)]) is not null)
                {
                    result = (T)Activator.CreateInstance(typeof(T), new object[] { errorMessage });
                    return result;
                }
            }
            catch (HttpRequestException eHttp)
            {
                var errorMessage = eHttp.Message;
                logger.LogError(errorMessage);
                if (typeof(T).GetConstructor([typeof(string)]) is not null)
                {
                    result = (T)Activator.CreateInstance(typeof(T), new object[] { eHttp.Message });
                    return result;
                }
               
            }
            catch (Exception ex)
            {
                var errorMessage = ex.Message;
                logger.LogError(errorMessage);
                if (typeof(T).GetConstructor([typeof(string)]) is not null)
                {
                    result = (T)Activator.CreateInstance(typeof(T), new object[] { ex.Message });
                    return result;
                }
            }
            
            // Reached only when T lacks a string constructor; for reference types this returns
            // null.
            return result;
        }
       
        public async Task<T> PostAsync<T>(string url, string jsonData) where T : new()
        {
            var result = default(T);
            try
            {
                using var client = new HttpClient();
                {
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(header));

                    var content = new StringContent(jsonData, Encoding.UTF8, header);

                    var response = client.PostAsync(url, content).GetAwaiter().GetResult();
                    // Captured before the body is read, so that it can be attached to a
                    // NextTicketRoot below.
                    var statusCode = response.StatusCode;

                    var stringResult = await response.Content.ReadAsStringAsync();

                    if (!string.IsNullOrEmpty(stringResult))
                    {
                        result = JsonSerializer.Deserialize<T>(stringResult);

                        // Only NextTicketRoot receives the status; any other T carries only what
                        // the JSON held.
                        if (result is NextTicketRoot tRoot)
                        {
                            // Casting the HttpStatusCode enum gives the numeric code, for example
                            // 200 for OK.
                            tRoot.StatusCode = (int?)statusCode;
                        }

                        return result;
                    }

                    var errorMessage = "Bad response from server";
                    logger.LogError(errorMessage);
                    if (typeof(T).GetConstructor([typeof(string)]) is not null)
                    {
                        result = (T)Activator.CreateInstance(typeof(T), new object[] { errorMessage });
                        return result;
                    }
                }

            }
            catch (HttpRequestException eHttp)
            {
                var errorMessage = eHttp.Message;
                logger.LogError(errorMessage);

                if (typeof(T).GetConstructor([typeof(string)]) is not null)
                {
                    result = (T)Activator.CreateInstance(typeof(T), new object[] { eHttp.Message });
                    return result;
                }
            }
            catch (Exception ex)
            {
                var errorMessage = ex.Message;
                logger.LogError(errorMessage);

                if (typeof(T).GetConstructor([typeof(string)]) is not null)
                {
                    result = (T)Activator.CreateInstance(typeof(T), new object[] { ex.Message });
                    return result;
                }
            }

            return result;
        }
    }
}
