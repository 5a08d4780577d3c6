/*
 * Carries the button choice that a StyleMessageBox reports through its SelectionPressed event.
 */
namespace ValleRen.UserControls.CustomMessageBox
{
    public class CustomMessageBoxSelectionEventArgs : EventArgs
    {
        public CustomMessageBoxSelectionEventArgs(CustomMessageBoxSelection selection)
        {
            Selection = selection;
        }

        public CustomMessageBoxSelection Selection { get; private set; }
    }
}
