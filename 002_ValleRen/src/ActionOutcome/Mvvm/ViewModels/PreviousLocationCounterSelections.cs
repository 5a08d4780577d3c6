/*
 * Holds the last Location and Counter pair, each null until assigned.
 */
using ValleRen.ActionOutcome.WebClient.JsonWebResponses;

namespace ValleRen.ActionOutcome.Mvvm.ViewModels
{
    public class PreviousLocationCounterSelections
    {
        public Location LastLocation { get; set; }
        public Counter LastCounter { get; set; }
    }
}
