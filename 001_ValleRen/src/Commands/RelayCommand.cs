using System.Windows.Input;

namespace ValleRen.Commands
{
    /// <summary>
    /// ICommand built from an action and a predicate; WPF asks CanExecute again whenever the
    /// CommandManager suggests a requery.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Func<object, bool> canExecute;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler? CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object? parameter) => canExecute(parameter!);

        public void Execute(object? parameter) => execute(parameter!);
    }
}
