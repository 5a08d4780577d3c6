/*
 * Translates each TransitionAttemptResult into a StateMachineResponse that pairs the result with
 * the fixed Romanian text shown to the operator and an optional payload. TicketHandler calls it
 * after every web request, so this mapping is where the user-facing wording for each outcome
 * lives.
 */
namespace ValleRen.Services.Services.FlowControl.Helpers
{
    using ActionOutcome.FlowControlStateMachine;

    internal static class TransitionAttemptResultEmitter
    {
        /// <summary>
        /// The body argument is passed through untouched for most cases, letting callers attach the
        /// web response; callers with no payload, such as the status changes, omit it and get null.
        /// </summary>
        internal static StateMachineResponse GetAttemptResult(TransitionAttemptResult result, object body = null)
        {
            switch (result)
            {

                // The Expected… results carry no request outcome; their text names the button the
                // operator should press next.
                case TransitionAttemptResult.NuExistaBonuriEmise:
                    return new StateMachineResponse(result, "Nu există bonuri emise!", body);
                case TransitionAttemptResult.ExpectedUrmatorulBon:
                    return new StateMachineResponse(result, "Selectați 'Următorul Bon", body);
                case TransitionAttemptResult.ExpectedIncepeLucrul:
                    return new StateMachineResponse(result, "Selectați 'Începe Lucrul'", body);
                case TransitionAttemptResult.ExpectedAnuleazaBonOrBonFinalizat:
                    return new StateMachineResponse(result, "Selectați 'Anulează Bon' sau 'Bon Finalizat'", body);
                // Most web outcomes come in _Ok and _Error pairs; the _Error texts tell the
                // operator to contact the system administrator, and embedded \n characters break
                // the message into lines.
                case TransitionAttemptResult.UrmatorulBon_Get_Ok:
                    return new StateMachineResponse(result, "Următorul bon a fost obținut cu succes", body);
                case TransitionAttemptResult.BonPrecedent_waitingForClient_Get_Ok:
                    return new StateMachineResponse(result, "Bonul precedent în statusul 'Așteaptă clientul'\na fost obținut cu succes", body);
                // The two BonPrecedent results report an earlier ticket still open for this
                // counter, one waiting for the client and one in progress.
                case TransitionAttemptResult.BonPrecedent_inProgress_Get_Ok:
                    return new StateMachineResponse(result, "Bonul precedent în statusul 'În lucru'\na fost obținut cu succes", body);
                case TransitionAttemptResult.UrmatorulBon_Get_Error:
                    return new StateMachineResponse(result, "Următorul bon nu a putut fi obținut.\nContactați administratorul de sistem", body);

                case TransitionAttemptResult.ClientNeprezentat_Post_Ok:
                    return new StateMachineResponse(result, "Clientul nu s-a prezentat la ghișeu.\nBonul a fost închis.", body);
                case TransitionAttemptResult.ClientNeprezentat_Post_Error:
                    return new StateMachineResponse(result, "Clientul nu s-a prezentat la ghișeu.\nBonul nu a putut fi închis.\nVă rugăm să contactați administratorul de sistem.", body);

                case TransitionAttemptResult.IncepeLucrul_Post_Ok:
                    return new StateMachineResponse(result, "Ați decis să începeți lucrul pentru noul bon.", body);
                case TransitionAttemptResult.IncepeLucrul_Post_Error:
                    return new StateMachineResponse(result, "Nu puteți începe lucrul pentru noul bon.\nVă rugăm să contactați administratorul de sistem.", body);

                case TransitionAttemptResult.AnuleazaBon_Post_Ok:
                    return new StateMachineResponse(result, "Bonul a fost anulat.", body);
                case TransitionAttemptResult.AnuleazaBon_Post_Error:
                    return new StateMachineResponse(result, "Bonul nu a putut fi anulat.\nVă rugăm să contactați administratorul de sistem.", body);

                case TransitionAttemptResult.BonFinalizat_Post_Ok:
                    return new StateMachineResponse(result, "Bon finalizat cu succes.", body);
                case TransitionAttemptResult.BonFinalizat_Post_Error:
                    return new StateMachineResponse(result, "Bonul nu a putut fi finalizat.\nVă rugăm să contactați administratorul de sistem.", body);

                case TransitionAttemptResult.Pauza_Get_Ok:
                    return new StateMachineResponse(result, "Pauză", body);
                case TransitionAttemptResult.Pauza_Get_Error:
                    return new StateMachineResponse(result, "Ghișeul nu a putut fi mutat în pauză.\nVă rugăm să contactați administratorul de sistem.", body);

                // This result gets an empty message and a null body regardless of the arguments,
                // so the caller receives no text to display.
                case TransitionAttemptResult.UrmatorulBon_Get_AsteaptaOperatiuneaCurenta:
                    return new StateMachineResponse(result, string.Empty, null);

                // Both close-application results also ignore body; their texts differ in whether a
                // ticket is still in progress.
                case TransitionAttemptResult.AplicatiaSePoateInchideNuExistaBonInLucru:
                    return new StateMachineResponse(result, "Nu există bon în lucru.\nAplicația se poate închide.", null);

                case TransitionAttemptResult.AplicatiaNuSePoateInchideExistaBonInLucru:
                    return new StateMachineResponse(result, "Aveți un bon în lucru.\nSigur doriți să închideți aplicația?", null);

                // Any enum value without a case here throws NotImplementedException, so a new
                // TransitionAttemptResult member needs its own case before any code emits it.
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
