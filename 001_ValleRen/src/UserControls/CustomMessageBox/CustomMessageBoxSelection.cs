/*
 * Names the custom message box selections, numbered from zero starting with AmInteles.
 */
using System.Windows;

namespace ValleRen.UserControls.CustomMessageBox
{
    public enum CustomMessageBoxSelection
    {
        AmInteles,
        Asteapta,
        Anuleaza,
        Da,
        Nu
    }
}
