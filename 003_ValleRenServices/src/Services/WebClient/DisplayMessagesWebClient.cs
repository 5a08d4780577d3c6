/*
 * Checks display endpoints in the background and reports the ones that fail. SendDisplayMessage
 * returns at once while a Task.Run task issues a GET for each non-null URL. When a response
 * carries an Error, it posts the location, that URL and the error to displayErrorUrl. Callers get
 * no result and no completion signal.
 */
using Microsoft.Extensions.Logging;
using ValleRen.ActionOutcome.WebClient.WebResponses;
using ValleRen.Contracts.WebClient;
using ValleRen.Services.Services.FlowControl.PostBody;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace ValleRen.Services.Services.WebClient
{
    public class DisplayMessagesWebClient : BaseWebClient, IDisplayMessagesWebClient
    {
        public DisplayMessagesWebClient(ILogger<DisplayMessagesWebClient> logger) : base(logger)
        {
        }

        public void SendDisplayMessage(List<string> displayUrls, string locationId, string displayErrorUrl) => Task.Run(() =>
        {
            // A null list does nothing, and null entries are skipped.
            displayUrls?.Where(u => u != null).ToList().ForEach(async u =>
            {
                var r = await GetAsync<WebRequestResponse>(u);

                // A null response or an empty Error counts as success, and nothing is reported.
                if (r != null && !string.IsNullOrEmpty(r.Error)) 
                {
                    var data = new PostBodyNotificationDisplay()
                    {
                        LocationId = locationId?.ToString(),
                        Url = u,
                        ErrorMessage = r.Error
                    };

                    var jsonData = JsonSerializer.Serialize(data);
                    // The response to the error post is discarded.
                    PostAsync<WebRequestPostResponse>(displayErrorUrl, jsonData).GetAwaiter().GetResult();
                }
            });
        });
    }
}
