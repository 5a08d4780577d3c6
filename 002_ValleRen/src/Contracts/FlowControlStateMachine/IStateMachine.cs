/*
 * The ticket workflow machine: load it for a location and counter, then send it commands.
 */
using ValleRen.ActionOutcome.FlowControlStateMachine;

namespace ValleRen.Contracts.FlowControlStateMachine
{
    public interface IStateMachine
    {
        void LoadMachine(int? locationId, int? counterId);
        StateMachineResponse MoveNextState(StateMachineCommand command);
    }
}
