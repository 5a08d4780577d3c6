using ValleRen.ActionOutcome.OpacityAnimator;
using ValleRen.Contracts.Animator;

namespace ValleRen.Services.OpacityAnimator
{
    public class Animator : IAnimator
    {
        /// <summary>
        /// Returns at once; the fade runs on a pool thread, so both callbacks run off the caller's
        /// thread and UI updates need marshalling by the caller.
        /// </summary>
        public void Animate(AnimatorAction direction, Action<double> opacityCallback, Action triggerCallback = null)
        {
            int step = 0;
            _ = Task.Run(() =>
            {
                while (step < 100)
                {
                    Thread.Sleep(10);
                    // 100 steps of 10 ms give about one second. Opacity climbs 0.01 to 1.00 for
                    // Show and falls 0.99 to 0.00 otherwise, so each fade ends on its exact value.
                    var opacity = 0.01 * (step + 1);
                    opacity = direction == AnimatorAction.Show ? opacity : 1f - opacity;
                    opacityCallback?.Invoke(opacity);
                    step++;
                }
                // Runs only once the whole fade has finished.
                triggerCallback?.Invoke();
            });
        }
    }
}
