/*
 * Selects whether an opacity animation shows or hides its target.
 */
namespace ValleRen.ActionOutcome.OpacityAnimator
{
    public enum AnimatorAction
    {
        Show,
        Hide
    }
}
