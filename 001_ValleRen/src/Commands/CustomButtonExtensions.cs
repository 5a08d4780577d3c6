/*
 * Lets any UserControl act as a button that runs an ICommand when it is pressed. Setting the
 * attached ClickCommand property hooks the control's MouseLeftButtonDown event. Each left press
 * then reads the control's current command and executes it, passing the control itself as the
 * parameter. Controls that are not UserControls can hold the value, but nothing is hooked for
 * them.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace ValleRen.Commands
{
    public static class CustomButtonExtensions
    {
        #region [Public Static]
        /// <summary>
        /// Attached property for the click <see cref="ICommand"/>.
        /// </summary>
        public static readonly DependencyProperty ClickCommandProperty =
        DependencyProperty.RegisterAttached("ClickCommand", typeof(ICommand), typeof(CustomButtonExtensions), new PropertyMetadata(null, OnClickCommandChanged));

        /// <summary>
        /// Gets the click command of the specified <see cref="UserControl"/>.
        /// </summary>
        public static ICommand GetClickCommand(UserControl control)
        {
            return (ICommand)control.GetValue(ClickCommandProperty);
        }

        /// <summary>
        /// Sets the click command to the specified <see cref="UserControl"/>.
        /// </summary>
        public static void SetClickCommand(UserControl control, ICommand value)
        {
            control.SetValue(ClickCommandProperty, value);
        }
        #endregion

        #region [Private Static]
        /// <summary>
        /// This runs on every value change, including a change to null. The handler stays
        /// subscribed in that case, and a press then does nothing because the command is null.
        /// </summary>
        static void OnClickCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is UserControl customButton)
            {
                // Removing the handler before adding it keeps exactly one subscription when the
                // command is replaced, so each press runs the command once.
                customButton.MouseLeftButtonDown -= CustomButton_Click;
                customButton.MouseLeftButtonDown += CustomButton_Click;
            }
        }
        #endregion

        /// <summary>
        /// The command is read at press time, so the most recently set value is the one that runs.
        /// </summary>
        static void CustomButton_Click(object sender, MouseButtonEventArgs e)
        {
            if (sender is UserControl customButton)
            {
                ICommand command = GetClickCommand(customButton);
                command?.Execute(customButton);
            }
        }
    }
}
