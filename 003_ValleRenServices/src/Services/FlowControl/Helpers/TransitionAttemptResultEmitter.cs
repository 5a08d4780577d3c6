namespace ValleRen.Services.Services.FlowControl.Helpers
{
    using ActionOutcome.FlowControlStateMachine;

    /// <summary>
    /// Maps each transition result to the Romanian message the clerk sees, and passes the reply
    /// body through.
    /// </summary>
    internal static class TransitionAttemptResultEmitter
    {
        /// <summary>
        /// Results without a case throw NotImplementedException, so a new TransitionAttemptResult
        /// value needs a case here before any handler returns it.
        /// </summary>
        internal static StateMachineResponse GetAtemptResult(TransitionAttemptResult result, object body = null)
        {
            switch (result)
            {

                case TransitionAttemptResult.RecordNotFound:
                    return new StateMachineResponse(result, "Nu există bonuri emise!", body);
                case TransitionAttemptResult.PromptGetNextTicket:
                    return new StateMachineResponse(result, "Selectați 'Următorul Bon", body);
                case TransitionAttemptResult.PromptStartWork:
                    return new StateMachineResponse(result, "Selectați 'Începe Lucrul'", body);
                case TransitionAttemptResult.PromptCancelOrFinalize:
                    return new StateMachineResponse(result, "Selectați 'Anulează Bon' sau 'Bon Finalizat'", body);
                case TransitionAttemptResult.GetNextTicketSucesss:
                    return new StateMachineResponse(result, "Următorul bon a fost obținut cu succes", body);
                case TransitionAttemptResult.GetNextTicketWaitForCustomerWaitingSucesss:
                    return new StateMachineResponse(result, "Bonul precedent în statusul 'Așteaptă clientul'\na fost obținut cu succes", body);
                case TransitionAttemptResult.GetNextTicketWaitForCustomerInProgress:
                    return new StateMachineResponse(result, "Bonul precedent în statusul 'În lucru'\na fost obținut cu succes", body);
                case TransitionAttemptResult.GetNextTicketFail:
                    return new StateMachineResponse(result, "Următorul bon nu a putut fi obținut.\nContactați administratorul de sistem", body);

                case TransitionAttemptResult.StatusCustomerNotPresentedSucccess:
                    return new StateMachineResponse(result, "Clientul nu s-a prezentat la ghișeu.\nBonul a fost închis.", body);
                case TransitionAttemptResult.StatusCustomerNotPresentedFail:
                    return new StateMachineResponse(result, "Clientul nu s-a prezentat la ghișeu.\nBonul nu a putut fi închis.\nVă rugăm să contactați administratorul de sistem.", body);

                case TransitionAttemptResult.TicketWorkStartSuccess:
                    return new StateMachineResponse(result, "Ați decis să începeți lucrul pentru noul bon.", body);
                case TransitionAttemptResult.TicketWorkStartFail:
                    return new StateMachineResponse(result, "Nu puteți începe lucrul pentru noul bon.\nVă rugăm să contactați administratorul de sistem.", body);

                case TransitionAttemptResult.TicketCanceledSuccess:
                    return new StateMachineResponse(result, "Bonul a fost anulat.", body);
                case TransitionAttemptResult.TicketCanceledFail:
                    return new StateMachineResponse(result, "Bonul nu a putut fi anulat.\nVă rugăm să contactați administratorul de sistem.", body);

                case TransitionAttemptResult.TicketFinalazedSucccess:
                    return new StateMachineResponse(result, "Bon finalizat cu succes.", body);
                case TransitionAttemptResult.TicketFinalizedFail:
                    return new StateMachineResponse(result, "Bonul nu a putut fi finalizat.\nVă rugăm să contactați administratorul de sistem.", body);

                case TransitionAttemptResult.BreakTimeStarted:
                    return new StateMachineResponse(result, "Pauză", body);
                case TransitionAttemptResult.BreakTimeFail:
                    return new StateMachineResponse(result, "Ghișeul nu a putut fi mutat în pauză.\nVă rugăm să contactați administratorul de sistem.", body);

                // Body and message are dropped on purpose here, so the caller gets an empty text
                // to show and no ticket data.
                case TransitionAttemptResult.WaitForCurrentOperationToComplete:
                    return new StateMachineResponse(result, string.Empty, null);

                // Always built without a body; the message asks for confirmation because a ticket
                // is still in progress.
                case TransitionAttemptResult.ApplicationCloseAlert:
                    return new StateMachineResponse(result, "Aveți un bon în lucru.\nSigur doriți să închideți aplicația?", null);

                default:
                    throw new NotImplementedException();
            }
        }
    }
}
