/*
 * Enumerates every result a transition attempt can report: a default, the Expected... members for
 * a command given out of turn, and paired Ok/Error outcomes for the web calls behind each command.
 */
namespace ValleRen.ActionOutcome.FlowControlStateMachine
{
    public enum TransitionAttemptResult
    {
        /// <summary>
        /// NotSet is the first member, so it equals 0 and is what an uninitialized field of this
        /// type holds.
        /// </summary>
        NotSet,

        //MoveToNextTicket
        NuExistaBonuriEmise,
        ExpectedUrmatorulBon,
        ExpectedIncepeLucrul,
        ExpectedAnuleazaBonOrBonFinalizat,

        //API Calls Results
        UrmatorulBon_Get_Ok,
        UrmatorulBon_Get_Error,
        BonPrecedent_waitingForClient_Get_Ok,
        BonPrecedent_inProgress_Get_Ok,

        ClientNeprezentat_Post_Ok,
        ClientNeprezentat_Post_Error,

        IncepeLucrul_Post_Ok,
        IncepeLucrul_Post_Error,

        AnuleazaBon_Post_Ok,
        AnuleazaBon_Post_Error,

        BonFinalizat_Post_Ok,
        BonFinalizat_Post_Error,

        Pauza_Get_Ok,
        Pauza_Get_Error,


        AplicatiaSePoateInchideNuExistaBonInLucru,
        AplicatiaNuSePoateInchideExistaBonInLucru,

        UrmatorulBon_Get_AsteaptaOperatiuneaCurenta,
    }
}
