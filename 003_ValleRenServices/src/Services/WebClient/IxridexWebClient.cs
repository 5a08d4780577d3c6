/*
 * A concrete IWebClient that adds nothing of its own; callers use the GetAsync and PostAsync it
 * inherits.
 */
using Microsoft.Extensions.Logging;
using ValleRen.ActionOutcome.WebClient.JsonWebResponses;
using ValleRen.Contracts.WebClient;
using ValleRen.ActionOutcome.WebClient.WebResponses;

namespace ValleRen.Services.Services.WebClient
{
    public class IxridexWebClient : BaseWebClient, IWebClient
    {
        public IxridexWebClient(ILogger<IxridexWebClient> logger) : base(logger) { }
    }
}
