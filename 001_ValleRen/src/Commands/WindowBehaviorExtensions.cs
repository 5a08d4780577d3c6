/*
 * Forwards a Window's Closing event to a bound command. The handler is subscribed when the
 * behavior attaches and removed when it detaches. The event's CancelEventArgs is passed as the
 * command parameter.
 */
using Microsoft.Xaml.Behaviors;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace ValleRen.Commands
{
    public class WindowBehaviorExtensions : Behavior<Window>
    {
        public RelayCommand ClosingCommand
        {
            get { return (RelayCommand)GetValue(ClosingCommandProperty); }
            set { SetValue(ClosingCommandProperty, value); }
        }

        public static readonly DependencyProperty ClosingCommandProperty =
            DependencyProperty.Register("ClosingCommand", typeof(ICommand), typeof(WindowBehaviorExtensions), new PropertyMetadata(null));

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Closing += OnClosing;
        }
        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Closing -= OnClosing;
        }

        /// <summary>
        /// The command can set Cancel to true to keep the window open. With no command set, the
        /// close goes ahead.
        /// </summary>
        void OnClosing(object? sender, CancelEventArgs e)
        {
            ClosingCommand?.Execute(e);
        }
    }
}
