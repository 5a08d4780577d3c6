/*
 * Names the four states the ticket flow state machine can be in.
 */
namespace ValleRen.ActionOutcome.FlowControlStateMachine
{
    public enum StateMachineState
    {
        StandBy,
        WaitingForClient,
        TicketWorkInProgress,
        CounterBreak,
    }
}
