/*
 * Animates one way, passing each opacity to a callback; the trigger callback is optional.
 */
using ValleRen.ActionOutcome.OpacityAnimator;

namespace ValleRen.Contracts.Animator
{
    public interface IAnimator
    {
        void Animate(AnimatorAction direction, Action<double> opacityCallback, Action? triggerCallback = null);
    }
}
