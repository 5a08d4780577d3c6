/*
 * Named button actions with explicit values, where NotSet is zero and is the default.
 */
using System.Windows;

namespace ValleRen.Enums
{
    public enum CustomButtonAction
    {
        NotSet = 0,
        NextAction = 1,
        BeginAction = 2,
        CancelAction = 3,
        FinalizeAction = 4,
        BreakAction = 5
    }
}
