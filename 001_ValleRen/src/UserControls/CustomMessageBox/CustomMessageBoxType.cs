/*
 * Names the custom message box types. AmInteles is zero, which makes it the default.
 */
using System.Windows;

namespace ValleRen.UserControls.CustomMessageBox
{
    public enum CustomMessageBoxType
    {
        AmInteles,
        AsteaptaAnuleaza,
        DaNu
    }
}
