/*
 * Runs one counter's ticket workflow against a remote ticketing service. GetNextTicket posts the
 * location and counter and keeps the returned ticket id; the Switch… methods then post that id
 * with a new status, and SetCounterOnBreak calls the pause address. Every public method blocks on
 * its async web call and turns the outcome into a StateMachineResponse through
 * TransitionAttemptResultEmitter, logging success or failure. The status changes depend on a prior
 * GetNextTicket, since without one they send an empty ticket id.
 */
using Microsoft.Extensions.Logging;
using ValleRen.ActionOutcome.FlowControlStateMachine;
using ValleRen.ActionOutcome.WebClient.JsonWebResponses;
using ValleRen.ActionOutcome.WebClient.WebResponses;
using ValleRen.Contracts.Configuration;
using ValleRen.Contracts.FlowControlStateMachine;
using ValleRen.Contracts.WebClient;
using ValleRen.Services.Services.FlowControl.Helpers;
using ValleRen.Services.Services.FlowControl.PostBody;
using System.Net;
using System.Text.Json;

namespace ValleRen.Services.Services.FlowControl
{
    /// <summary>
    /// Logs under the StateMachine category rather than its own type. Being a singleton, one
    /// instance holds the current ticket for the whole application.
    /// </summary>
    public class TicketHandler(ILogger<FlowControlStateMachine.StateMachine> logger, IConfigProvider configProvider, IWebClient webClient) : ITicketHandler
    {
        private readonly ILogger<FlowControlStateMachine.StateMachine> logger = logger;
        private readonly IConfigProvider configProvider = configProvider;
        private readonly IWebClient webClient = webClient;

        /// <summary>
        /// Set only by GetNextTicket and used solely in log text; SetCounterOnBreak logs its own
        /// arguments without updating these.
        /// </summary>
        private int? locationId;
        private int? counterId;
        /// <summary>
        /// Overwritten by every GetNextTicket, becoming null when no ticket comes back, and left
        /// unchanged by the status changes, so repeated Switch… calls all target the same ticket.
        /// </summary>
        private int? ticket_id;

        public StateMachineResponse GetNextTicket(int? locationId, int? counterId)
        {
            this.locationId = locationId;
            this.counterId = counterId;

            // Blocks the calling thread until the POST completes, so the state machine receives a
            // finished result synchronously.
            var response = GetNextTicketAsync<NextTicketRoot>(locationId, counterId).GetAwaiter().GetResult();
            ticket_id = response?.Id;

            TransitionAttemptResult state = default;
            // A null response is reported as no tickets issued; ticket_id was already cleared
            // above.
            if (response is null)
            {
                state = TransitionAttemptResult.NuExistaBonuriEmise;
                return TransitionAttemptResultEmitter.GetAttemptResult(result: state, body: response);
            }

            // Here StatusCode is an int. 200 yields a new ticket, 209 a wait for the current
            // operation with no message, 207 a previous ticket still open; any other code falls
            // through to the error result below.
            switch (response.StatusCode)
            {
                case 200:
                {
                    state = TransitionAttemptResult.UrmatorulBon_Get_Ok;

                    var transitionResult = TransitionAttemptResultEmitter.GetAttemptResult(result: state, body: response);
                    logger.LogInformation($"Locatie:{locationId} ghiseu:{counterId} Preluare bon");
                    return transitionResult;
                }
                case 209:
                {
                    state = TransitionAttemptResult.UrmatorulBon_Get_AsteaptaOperatiuneaCurenta;
                    return TransitionAttemptResultEmitter.GetAttemptResult(result: state, body: response);
                }
                case 207:
                {
                    // A 207 with any other status, or none, is reported as a failed fetch.
                    switch (response.Status?.ToLower())
                    {
                        // ToLower makes the match ignore case, so "InProgress" becomes
                        // "inprogress" and gives BonPrecedent_inProgress_Get_Ok, while ticket_id
                        // keeps that earlier ticket for the following Switch… call.
                        case "waitingforclient":
                            state = TransitionAttemptResult.BonPrecedent_waitingForClient_Get_Ok;
                            break;
                        case "inprogress":
                            state = TransitionAttemptResult.BonPrecedent_inProgress_Get_Ok;
                            break;
                        default:
                            return TransitionAttemptResultEmitter.GetAttemptResult(result: TransitionAttemptResult.UrmatorulBon_Get_Error, body: response);
                    }

                    var transitionResult = TransitionAttemptResultEmitter.GetAttemptResult(result: state, body: response);
                    logger.LogInformation($"Locatie:{locationId} ghiseu:{counterId} Preluare bon precedent");
                    return transitionResult;
                }
            }

            // Reached for every status code not handled above, such as 404 or 500.
            state = TransitionAttemptResult.UrmatorulBon_Get_Error;
            return TransitionAttemptResultEmitter.GetAttemptResult(result: state, body: response);
        }

        /// <summary>
        /// Posts the NotPresented status for the remembered ticket. Only an HTTP 200 counts as
        /// success; a null response or any other code gives ClientNeprezentat_Post_Error and an
        /// error log.
        /// </summary>
        public StateMachineResponse SwitchToClientNotPresented()
        {
            var response = ChangeTicketStatusAsync<WebRequestPostResponse>("NotPresented").GetAwaiter().GetResult();
            if (response?.StatusCode == HttpStatusCode.OK)
            {
                var state = TransitionAttemptResult.ClientNeprezentat_Post_Ok;
                var transitionResult = TransitionAttemptResultEmitter.GetAttemptResult(result: state);

                logger.LogInformation($"Locatie:{locationId} ghiseu:{counterId} Bonul a fost inchis pentru neprezentare client");
                return transitionResult;
            }
            else
            {
                var state = TransitionAttemptResult.ClientNeprezentat_Post_Error;
                var transitionResult = TransitionAttemptResultEmitter.GetAttemptResult(result: state);

                logger.LogError($"Locatie:{locationId} ghiseu:{counterId} Bonul nu a putut fi inchis pentru neprezentare client");
                return transitionResult;
            }
        }

        /// <summary>
        /// Same pattern as SwitchToClientNotPresented, sending InProgress and mapping to the
        /// IncepeLucrul results.
        /// </summary>
        public StateMachineResponse SwitchToStartWorkingOnTicket()
        {
            var response = ChangeTicketStatusAsync<WebRequestGetResponse>("InProgress").GetAwaiter().GetResult();
            if (response?.StatusCode == HttpStatusCode.OK)
            {
                var state = TransitionAttemptResult.IncepeLucrul_Post_Ok;
                var transitionResult = TransitionAttemptResultEmitter.GetAttemptResult(result: state);

                logger.LogInformation($"Locatie:{locationId} ghiseu:{counterId} S-a inceput prelucrarea bonului");
                return transitionResult;
            }
            else
            {
                var state = TransitionAttemptResult.IncepeLucrul_Post_Error;
                var transitionResult = TransitionAttemptResultEmitter.GetAttemptResult(result: state);

                logger.LogError($"Locatie:{locationId} ghiseu:{counterId} Nu s-a putut incepe prelucrarea bonului");
                return transitionResult;
            }
        }

        /// <summary>
        /// Cancelling sends the InComplete status; success requires HTTP 200.
        /// </summary>
        public StateMachineResponse SwitchToCancelTicket()
        {
            var response = ChangeTicketStatusAsync<WebRequestGetResponse>("InComplete").GetAwaiter().GetResult();
            if (response?.StatusCode == HttpStatusCode.OK)
            {
                var state = TransitionAttemptResult.AnuleazaBon_Post_Ok;
                var transitionResult = TransitionAttemptResultEmitter.GetAttemptResult(result: state);

                logger.LogInformation($"Locatie:{locationId} ghiseu:{counterId} Bonul a fost anulat");
                return transitionResult;
            }
            else
            {
                var state = TransitionAttemptResult.AnuleazaBon_Post_Error;
                var transitionResult = TransitionAttemptResultEmitter.GetAttemptResult(result: state);

                logger.LogError($"Locatie:{locationId} ghiseu:{counterId} Bonul nu a putut fi anulat");
                return transitionResult;
            }
        }

        /// <summary>
        /// Sends Finalized; the ticket id is not cleared afterward, so a later status change
        /// without a new GetNextTicket still targets this ticket.
        /// </summary>
        public StateMachineResponse SwitchToFinalizedTicket()
        {
            var response = ChangeTicketStatusAsync<WebRequestGetResponse>("Finalized").GetAwaiter().GetResult();
            if (response?.StatusCode == HttpStatusCode.OK)
            {
                var state = TransitionAttemptResult.BonFinalizat_Post_Ok;
                var transitionResult = TransitionAttemptResultEmitter.GetAttemptResult(result: state);

                logger.LogInformation($"Locatie:{locationId} ghiseu:{counterId} Bon finalizat");
                return transitionResult;
            }
            else
            {
                var state = TransitionAttemptResult.BonFinalizat_Post_Error;
                var transitionResult = TransitionAttemptResultEmitter.GetAttemptResult(result: state);

                logger.LogError($"Locatie:{locationId} ghiseu:{counterId} Bonul nu a putut fi finalizat");
                return transitionResult;
            }
        }

        /// <summary>
        /// Success here means only that a non-null response came back; no status code is checked.
        /// The response is attached as the body of Pauza_Get_Ok.
        /// </summary>
        public StateMachineResponse SetCounterOnBreak(int? locationId, int? counterId)
        {
            var response = SetPauzaAsync<PauzaWebResponse>(locationId, counterId).GetAwaiter().GetResult();

            if (response is not null)
            {
                var state = TransitionAttemptResult.Pauza_Get_Ok;
                var transitionResult = TransitionAttemptResultEmitter.GetAttemptResult(result: state, body: response);

                logger.LogInformation($"Locatie:{locationId} ghiseu:{counterId} Ghiseu in pauza");
                return transitionResult;
            }
            else
            {
                var state = TransitionAttemptResult.Pauza_Get_Error;
                var transitionResult = TransitionAttemptResultEmitter.GetAttemptResult(result: state);

                logger.LogError($"Locatie:{locationId} ghiseu:{counterId} Ghiseul nu a putut fi mutat in stare pauza");
                return transitionResult;
            }
        }


        /// <summary>
        /// Reads the endpoint through ConfigProvider, so a missing GetNextTicketUrl key surfaces
        /// here as ConfigurationErrorsException.
        /// </summary>
        private async Task<T> GetNextTicketAsync<T>(int? locationId, int? counterId) where T : new()
        {
            var url = configProvider.GetNextTicketUrl;
            var postData = new PostBodyGetNextTicket
            {
                LocationId = locationId,
                CounterId = counterId
            };
            // With ids 3 and 7 the body is {"location_id":3,"counter_id":7}; a null id is written
            // as null.
            var data = JsonSerializer.Serialize(postData);
            return await webClient.PostAsync<T>(url, data);
        }

        private async Task<T> ChangeTicketStatusAsync<T>(string status) where T : new()
        {
            var url = configProvider.SetTicketStatusUrl;
            // A ticket id of 42 is sent as "42"; with no ticket held, the empty string is sent
            // instead.
            string ticketId = ticket_id.HasValue ? ticket_id.ToString()! : String.Empty;
            var postData = new PostBodyChangeTicketStatus
            {
                TicketId = ticketId,
                Status = status
            };
            var data = JsonSerializer.Serialize(postData);
            return await webClient.PostAsync<T>(url, data);
        }

        /// <summary>
        /// Unlike the other helpers this uses GET with no body.
        /// </summary>
        private async Task<T> SetPauzaAsync<T>(int? locationId, int? counterId) where T : new()
        {
            // Fills the {location_id} and {counter_id} placeholders in the configured pause
            // address; with 3 and 7 a template ending in {location_id}/{counter_id} becomes 3/7,
            // and a null id leaves an empty segment.
            var url = configProvider.PauzaUrl.Replace("{location_id}", locationId.ToString()!).Replace("{counter_id}", counterId.ToString()!);
            return await webClient.GetAsync<T>(url);
        }
    }
}
