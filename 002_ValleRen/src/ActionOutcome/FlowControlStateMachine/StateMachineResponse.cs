/*
 * Carries the outcome of one state machine transition attempt: a result code, a message, and an
 * optional payload object.
 */
namespace ValleRen.ActionOutcome.FlowControlStateMachine
{
    public class StateMachineResponse
    {
        public StateMachineResponse(TransitionAttemptResult result, string message = null, object body = null)
        {
            Result = result;
            // A null message becomes empty, so readers can use Message without a null check.
            Message = message ?? string.Empty;
            Body = body;
        }
        public TransitionAttemptResult Result { get; private set; }
        public string Message { get; private set; }
        public object Body { get; private set; }
    }
}
