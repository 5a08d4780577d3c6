/*
 * Main window view model that runs the startup sequence and decides whether the window may close.
 * One second after construction, a one-shot timer tick subscribes to the message bus and
 * broadcasts the message that presents the locations and counters loader. The bus listener then
 * turns each downloaded-locations message into a selector message and each selection into a ticket
 * processor message. The closing command asks the shared state machine whether the application can
 * close, and it asks the user first when a ticket is still in progress.
 */
using Microsoft.VisualStudio.PlatformUI;
using ValleRen.ActionOutcome.FlowControlStateMachine;
using ValleRen.ActionOutcome.Messenger.Messages;
using ValleRen.Commands;
using ValleRen.Contracts.FlowControlStateMachine;
using ValleRen.Contracts.Messenger;
using ValleRen.Contracts.Mvvm.ViewModels;
using ValleRen.Services.Messenger.Messages;
using ValleRen.UserControls;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace ValleRen.Mvvm.ViewModels
{
    public class MainViewModel : ObservableObject, IMainViewModel
    {
        /// <summary>
        /// One-shot delay: it is started in the constructor and stopped on its first tick, so the
        /// startup broadcast happens only once.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer();
        private readonly IMessageBus messageBus;
        private readonly IStateMachine stateMachine;
        private RelayCommand? _closingCommand;
        /// <summary>
        /// The command is created on first access and can always execute.
        /// </summary>
        public RelayCommand? ClosingCommand => _closingCommand ??= new RelayCommand(ExecuteWindowClosingCommand, parameter => true);

        public MainViewModel(IMessageBus messageBus, IStateMachine stateMachine)
        {
            this.messageBus = messageBus;
            this.stateMachine = stateMachine;

            // Bus registration and the first broadcast wait about one second. DispatcherTimer
            // raises Tick on the dispatcher of the thread that created it.
            timer.Tick += InitialTimePassed_Tick;
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Start();

        }

        private void InitialTimePassed_Tick(object sender, EventArgs e)
        {
            // Stopping the timer first keeps the interval from firing this handler again.
            timer?.Stop();
            messageBus?.RegisterChannel(MessageBusListener);
            messageBus?.BroadcastMessage(new PresentLocationsCountersLoaderMessage());
        }

        /// <summary>
        /// Every broadcast reaches this listener. The two checks are independent, and any other
        /// message type is ignored.
        /// </summary>
        private void MessageBusListener(BaseActionMessage message)
        {
            if (message is LocationsCountersDownloadedMessage locationsCountersDownloadedMessage)
            {
                messageBus?.BroadcastMessage(new PresentLocationCounterSelectorMessage
                {
                    Locations = locationsCountersDownloadedMessage.Locations,
                    Counters = locationsCountersDownloadedMessage.Counters
                });
            }

            if (message is LocationCounterSelectedMessage locationCounterSelectedMessage)
            {
                // The selected message's Ghiseu value becomes the Counter of the ticket processor
                // message.
                messageBus?.BroadcastMessage(new PresentTicketProcessorMessage
                {
                    Location = locationCounterSelectedMessage.Location,
                    Counter = locationCounterSelectedMessage.Ghiseu
                });
            }
        }

        /// <summary>
        /// Only a CancelEventArgs parameter is handled. A null parameter or any other type leaves
        /// Cancel untouched, so the close goes ahead.
        /// </summary>
        private void ExecuteWindowClosingCommand(object parameter)
        {
            if (parameter != null)
            {
                CancelEventArgs? cancelEventArgs = parameter as CancelEventArgs;

                if (cancelEventArgs != null)
                {
                    var result = stateMachine.MoveNextState(StateMachineCommand.CloseTheApplication);

                    // A null response leaves Cancel as it arrived, so the window closes.
                    if (result != null)
                        switch (result.Result)
                        {
                            case TransitionAttemptResult.AplicatiaSePoateInchideNuExistaBonInLucru:
                                cancelEventArgs.Cancel = false;
                                break;

                            case TransitionAttemptResult.AplicatiaNuSePoateInchideExistaBonInLucru:
                                // The result starts as No and becomes OK only when the user picks
                                // Da. Any other choice sets Cancel to true and keeps the window
                                // open.
                                MessageBoxResult messageBoxResult = MessageBoxResult.No;

                                if (StyleMessageBox.ShowMessage("Închidere aplicație", "Aveți un bon în lucru!\nSigur doriți să închideți aplicația?", CustomMessageBox.CustomMessageBoxType.DaNu) == CustomMessageBox.CustomMessageBoxSelection.Da)
                                {
                                    messageBoxResult = MessageBoxResult.OK;
                                }

                                if (messageBoxResult == MessageBoxResult.OK)
                                {
                                    cancelEventArgs.Cancel = false;
                                }
                                else
                                {
                                    cancelEventArgs.Cancel = true;
                                }
                                break;

                            default:
                                // Any other transition result throws from inside the closing
                                // handler.
                                throw new NotImplementedException();
                        }
                }
            }
        }
    }
}
