/*
 * Enumerates the commands that can be issued to drive the ticket flow state machine.
 */
namespace ValleRen.ActionOutcome.FlowControlStateMachine
{
    public enum StateMachineCommand
    {
        MoveToNextTicket,
        ClientNotPresented,
        StartWorkingOnTicket,
        CancelTicket,
        FinalizedTicket,
        MoveCounterOnBreak,

        CloseTheApplication,
    }
}
