/*
 * The server-side ticket steps, each returning a StateMachineResponse. Taking the next ticket and
 * putting a counter on break need the location and counter; the status switches take no arguments.
 */
using ValleRen.ActionOutcome.FlowControlStateMachine;

namespace ValleRen.Contracts.FlowControlStateMachine
{
    public interface ITicketHandler
    {
        StateMachineResponse GetNextTicket(int? locationId, int? counterId);
        StateMachineResponse SwitchToClientNotPresented();
        StateMachineResponse SwitchToStartWorkingOnTicket();
        StateMachineResponse SwitchToCancelTicket();
        StateMachineResponse SwitchToFinalizedTicket();
        StateMachineResponse SetCounterOnBreak(int? locationId, int? counterId);
    }
}
