/*
 * Drives the operator screen for one counter's ticket queue. A PresentTicketProcessorMessage
 * stores the chosen location and counter, loads the state machine for them, wires two timers and
 * fades the view in through the animator. Each button command stops both timers, sends one command
 * to the state machine and maps the response onto bound properties, forwarding any display data to
 * the notification web client. A one-second timer counts how long the operator has waited for a
 * client, up to a limit that the server can set. A one-minute timer rechecks a reserved ticket
 * whose booking time has not yet arrived.
 */
using Microsoft.VisualStudio.PlatformUI;
using ValleRen.ActionOutcome.FlowControlStateMachine;
using ValleRen.ActionOutcome.Messenger.Messages;
using ValleRen.ActionOutcome.OpacityAnimator;
using ValleRen.ActionOutcome.WebClient.JsonWebResponses;
using ValleRen.Commands;
using ValleRen.Contracts.Animator;
using ValleRen.Contracts.Configuration;
using ValleRen.Contracts.FlowControlStateMachine;
using ValleRen.Contracts.Messenger;
using ValleRen.Contracts.Mvvm.ViewModels;
using ValleRen.Contracts.WebClient;
using ValleRen.Services.Messenger.Messages;
using ValleRen.UserControls;
using System.Text.Json;
using System.Windows.Threading;

namespace ValleRen.Mvvm.ViewModels
{
    public class TicketProcessorViewModel : ObservableObject, ITicketProcessorViewModel
    {
        private readonly IMessageBus messageBus;
        private readonly IConfigProvider configProvider;
        private readonly IAnimator animator;
        private readonly IStateMachine stateMachine;
        private readonly IDisplayMessagesWebClient displayMessagesWebClient;
        private double _opacity;
        private bool _isVisible;
        /// <summary>
        /// This placeholder is also restored by ClearUiFields.
        /// </summary>
        private string _operation = "Denumire operațiune";
        private string _operationCount = string.Empty;
        private string _numarBon = string.Empty;
        private string _numarGhiseuHeader = string.Empty;
        private string _numarGhiseu = string.Empty;
        private string _oraProgramare = string.Empty;
        private string _ticketStatus = string.Empty;
        /// <summary>
        /// Starts as "Nu", but ClearUiFields empties it rather than restoring "Nu".
        /// </summary>
        private string _programareOnline = "Nu";
        private string _cui = string.Empty;
        private string _cnp = string.Empty;
        private string _userMessage = string.Empty;
        private string _timerCountdown = "00:00";
        /// <summary>
        /// Ticks every second while a shown ticket waits for its client. Each tick advances
        /// elapsedTime.
        /// </summary>
        private DispatcherTimer waitingForClientTimer = new DispatcherTimer();
        /// <summary>
        /// Ticks every minute while a reserved ticket's booking time is still in the future.
        /// </summary>
        private DispatcherTimer checkIsReservedOnLoop = new DispatcherTimer();
        private RelayCommand? _urmatorulBonCommand, _incepeLucrulCommand, _bonFinalizatCommand, _anuleazaBonCommand, _pauzaCommand;
        private Location? selectedLocation;
        private Counter? selectedCounter;
        /// <summary>
        /// Seconds counted since the client timer last started. Both StartWaitingForClientTimer and
        /// StopWaitingForClientTimer reset it to zero.
        /// </summary>
        private int elapsedTime;
        /// <summary>
        /// Limit in seconds for the client wait. It defaults to 180 and is replaced whenever a
        /// ticket response carries TimeToWaitForNextClient.
        /// </summary>
        private int? countdownInterval = 180;
        /// <summary>
        /// Holds the response of a reserved ticket that is not yet due, so the minute timer can
        /// show it later without a new request.
        /// </summary>
        private StateMachineResponse? lastResultForIsReserved;

        public TicketProcessorViewModel(IMessageBus messageBus, IConfigProvider configProvider, IAnimator animator, IStateMachine stateMachine, IDisplayMessagesWebClient displayMessagesWebClient)
        {
            this.messageBus = messageBus;
            this.configProvider = configProvider;
            this.animator = animator;
            this.displayMessagesWebClient = displayMessagesWebClient;
            this.stateMachine = stateMachine;

            this.messageBus?.RegisterChannel(MessageBusListener);
        }

        public double Opacity
        {
            get => _opacity;
            set
            {
                // Unlike the other setters, this one raises a change only when the value differs,
                // which avoids a notification on every animation step that repeats a value.
                if (_opacity != value)
                {
                    _opacity = value;
                    NotifyPropertyChanged(nameof(Opacity));
                }
            }
        }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                NotifyPropertyChanged(nameof(IsVisible));
            }
        }

        public string Operation
        {
            get => _operation;
            set
            {
                _operation = value;
                NotifyPropertyChanged(nameof(Operation));
            }
        }

        public string OperationCount
        {
            get => _operationCount;
            set
            {
                _operationCount = value;
                NotifyPropertyChanged(nameof(OperationCount));
            }
        }

        public string NumarBon
        {
            get => _numarBon;
            set
            {
                _numarBon = value;
                NotifyPropertyChanged(nameof(NumarBon));
            }
        }

        public string NumarGhiseuHeader
        {
            // The stored value is prefixed when read. Setting "3" reads back as "Ghiseul 3", and
            // an empty value reads as "Ghiseul ".
            get => "Ghiseul " + _numarGhiseuHeader;
            set
            {
                _numarGhiseuHeader = value;
                NotifyPropertyChanged(nameof(NumarGhiseuHeader));
            }
        }

        public string NumarGhiseu
        {
            get => _numarGhiseu;
            set
            {
                _numarGhiseu = value;
                NotifyPropertyChanged(nameof(NumarGhiseu));
            }
        }

        public string OraProgramare
        {
            get => _oraProgramare;
            set
            {
                _oraProgramare = value;
                NotifyPropertyChanged(nameof(OraProgramare));
            }
        }

        public string TicketStatus
        {
            get => _ticketStatus;
            set
            {
                _ticketStatus = value;
                NotifyPropertyChanged(nameof(TicketStatus));
            }
        }

        public string ProgramareOnline
        {
            get => _programareOnline;
            set
            {
                _programareOnline = value;
                NotifyPropertyChanged(nameof(ProgramareOnline));
            }
        }

        public string Cui
        {
            get => _cui;
            set
            {
                _cui = value;
                NotifyPropertyChanged(nameof(Cui));
            }
        }

        public string Cnp
        {
            get => _cnp;
            set
            {
                _cnp = value;
                NotifyPropertyChanged(nameof(Cnp));
            }
        }

        public string UserMessage
        {
            get => _userMessage;
            set
            {
                _userMessage = value;
                NotifyPropertyChanged(nameof(UserMessage));
            }
        }

        public string TimerCountdown
        {
            get => _timerCountdown;
            set
            {
                _timerCountdown = value;
                NotifyPropertyChanged(nameof(TimerCountdown));
            }
        }

        /// <summary>
        /// Each command is created on first access and can always execute. All five go through
        /// SendCommandToStateMachine.
        /// </summary>
        public RelayCommand? UrmatorulBonCommand => _urmatorulBonCommand ??= new RelayCommand(ExecuteUrmatorulBonClickCommand, parameter => true);
        public RelayCommand? IncepeLucrulCommand => _incepeLucrulCommand ??= new RelayCommand(ExecuteIncepeLucrulClickCommand, parameter => true);
        public RelayCommand? BonFinalizatCommand => _bonFinalizatCommand ??= new RelayCommand(ExecuteFinalizatClickCommand, parameter => true);
        public RelayCommand? AnuleazaBonCommand => _anuleazaBonCommand ??= new RelayCommand(ExecuteAnulatClickCommand, parameter => true);
        public RelayCommand? PauzaCommand => _pauzaCommand ??= new RelayCommand(ExecutePauzaClickCommand, parameter => true);

        /// <summary>
        /// Only PresentTicketProcessorMessage is handled here. Every other broadcast is ignored.
        /// </summary>
        private void MessageBusListener(BaseActionMessage message)
        {
            if (message is PresentTicketProcessorMessage presentTicketProcessorMessage)
            {
                selectedLocation = presentTicketProcessorMessage.Location;
                selectedCounter = presentTicketProcessorMessage.Counter;

                // A missing counter puts null into both counter number properties.
                var numarGhiseu = selectedCounter?.CounterNumber;

                NumarGhiseuHeader = numarGhiseu;
                NumarGhiseu = numarGhiseu;

                // Opacity is set to 0 before the view becomes visible, so the fade-in starts from
                // transparent. The animator then moves Opacity through its callback.
                Opacity = 0;
                IsVisible = true;

                // The state machine is loaded with the location and counter ids before any command
                // can reach it.
                stateMachine.LoadMachine(selectedLocation?.Id, selectedCounter?.CounterId);

                // Both timers are only configured here. They start later, when a ticket or a
                // pending reservation arrives.
                waitingForClientTimer.Interval = TimeSpan.FromSeconds(1);
                // Removed first, so a second PresentTicketProcessorMessage leaves each handler
                // added once.
                waitingForClientTimer.Tick -= WaitingForClientTimer_tick;
                waitingForClientTimer.Tick += WaitingForClientTimer_tick;

                // The reservation recheck uses the same remove-then-add wiring as the client
                // timer, so repeated presentations leave one handler.
                checkIsReservedOnLoop.Interval = TimeSpan.FromMinutes(1);
                checkIsReservedOnLoop.Tick -= CheckIsReservedOnLoop_Tick;
                checkIsReservedOnLoop.Tick += CheckIsReservedOnLoop_Tick;

                animator?.Animate(AnimatorAction.Show,
                    opacityCallback: (o) => { Opacity = o; },
                    triggerCallback: null);
            }
        }


        private void ExecuteUrmatorulBonClickCommand(object parameter)
        {
            SendCommandToStateMachine(StateMachineCommand.MoveToNextTicket, "Următorul bon");
        }

        private void ExecuteIncepeLucrulClickCommand(object parameter)
        {
            SendCommandToStateMachine(StateMachineCommand.StartWorkingOnTicket, "Bon in lucru");
        }

        private void ExecuteFinalizatClickCommand(object parameter)
        {
            SendCommandToStateMachine(StateMachineCommand.FinalizedTicket, "Bon finalizat");
        }

        private void ExecuteAnulatClickCommand(object parameter)
        {
            SendCommandToStateMachine(StateMachineCommand.CancelTicket, "Bon anulat");
        }

        private void ExecutePauzaClickCommand(object parameter)
        {
            SendCommandToStateMachine(StateMachineCommand.MoveCounterOnBreak, "In pauză");
        }

        /// <summary>
        /// Both timers stop before the transition, so no tick can touch the fields while the
        /// response is applied. When the state machine returns null, the fields and status stay as
        /// they were.
        /// </summary>
        private void SendCommandToStateMachine(StateMachineCommand command, string status)
        {
            checkIsReservedOnLoop.Stop();
            //Process timer connected to client
            StopWaitingForClientTimer();

            StateMachineResponse? result = stateMachine.MoveNextState(command);

            if (result != null)
            {
                ProcessTransitionResult(result);

                // The status is set after the response is processed, so it replaces the empty
                // status left by ClearUiFields. It is also set when a reserved ticket was hidden.
                TicketStatus = status;
            }
        }

        /// <summary>
        /// Returns " " when no ticket ends up on screen and an empty string otherwise. UserMessage
        /// first takes the response's own message, and some cases below override it.
        /// </summary>
        private string ProcessTransitionResult(StateMachineResponse result)
        {
            string response = string.Empty;
            UserMessage = result.Message;

            switch (result.Result)
            {
                // When no tickets are issued, the fields are cleared, but display data in a
                // NextTicketRoot body is still forwarded to the notification displays.
                case TransitionAttemptResult.NuExistaBonuriEmise:
                    UserMessage = "Nu există bonuri alocate";
                    response = " ";
                    ClearUiFields();

                    if (result.Body != null)
                    {
                        if (result.Body is NextTicketRoot root)
                        {
                            var displays = root.Displays;
                            string url = configProvider?.NotificationDisplayUrl;

                            displayMessagesWebClient.SendDisplayMessage(displays, selectedLocation?.Id.ToString(), url);
                        }
                    }
                    break;
                // These three results share one handling path. A body that is not a NextTicketRoot
                // changes nothing beyond UserMessage.
                case TransitionAttemptResult.UrmatorulBon_Get_Ok:
                case TransitionAttemptResult.BonPrecedent_waitingForClient_Get_Ok:
                case TransitionAttemptResult.BonPrecedent_inProgress_Get_Ok:
                    if (result.Body != null)
                    {
                        if (result.Body is NextTicketRoot root)
                        {
                            // The wait limit comes from the server as text. For example, " 240 "
                            // becomes 240 seconds, and a non-numeric value makes int.Parse throw.
                            // A null value keeps the previous limit.
                            if (root.TimeToWaitForNextClient != null)
                                countdownInterval = int.Parse(root.TimeToWaitForNextClient.Trim());

                            // A missing status code counts as 0 and falls to the default case,
                            // which shows nothing new.
                            int statusCode = root.StatusCode ?? 0;
                            switch (statusCode)
                            {
                                case 200:
                                case 207:
                                    if (!string.IsNullOrEmpty(root.IsReserved))
                                    {
                                        // The comparison is done in lower case, so "Yes" and "YES"
                                        // also match. Any other value sets neither branch, and
                                        // ProgramareOnline becomes "Nu".
                                        switch (root.IsReserved.ToLower())
                                        {
                                            case "yes":
                                                // A booking that is not due yet is hidden and
                                                // rechecked every minute; the fields are cleared and
                                                // the early return skips the displays and the client
                                                // timer.
                                                if (!IsBookingTimeLessThanOrEqualNow(root.BookingTime))
                                                {
                                                    lastResultForIsReserved = result;

                                                    UserMessage = "Nu există bonuri alocate";
                                                    ClearUiFields();
                                                    response = " ";
                                                    checkIsReservedOnLoop.Start();
                                                    return response;
                                                }
                                                else
                                                {
                                                    // A booking that is already due shows its time and
                                                    // is handled like any other ticket.
                                                    OraProgramare = root.BookingTime?.ToString();
                                                }
                                                break;
                                            case "no":
                                                OraProgramare = string.Empty;
                                                break;
                                        }

                                        // ProgramareOnline changes only when IsReserved has a
                                        // value. Otherwise it keeps whatever the previous ticket
                                        // left there.
                                        ProgramareOnline = root.IsReserved.ToLower().Equals("yes") ? "Da" : "Nu";
                                    }

                                    Operation = root.OperationLang?.Ro;
                                    OperationCount = root.OperationCount.ToString();
                                    NumarBon = root.TicketNo;
                                    Cui = root.Cui;
                                    Cnp = root.Cnp?.ToString()?.Trim();
                                    UserMessage = result.Message;

                                    var displays = root.Displays;
                                    string url = configProvider?.NotificationDisplayUrl;

                                    displayMessagesWebClient.SendDisplayMessage(displays, selectedLocation?.Id.ToString(), url);

                                    // The client wait count starts only after a ticket is actually
                                    // on screen.
                                    StartWaitingForClientTimer();

                                    break;
                                
                                // Status 209 is handled like an empty queue, but no display data
                                // is forwarded.
                                case 209:
                                    UserMessage = "Nu există bonuri alocate";
                                    response = " ";
                                    ClearUiFields();
                                    break;

                                // Any other status code leaves the fields as they were. Only
                                // UserMessage has changed.
                                default:
                                    break;
                            }
                        }
                    }

                    break;
                // The break response clears the ticket fields and forwards its own display data.
                // TicketStatus is set to the same break text that SendCommandToStateMachine writes
                // afterwards.
                case TransitionAttemptResult.Pauza_Get_Ok:
                    if (result.Body != null)
                    {
                        if (result.Body is PauzaWebResponse pauzaWebResponse)
                        {
                            ClearUiFields();
                            TicketStatus = "In pauză";

                            var displays = pauzaWebResponse.Displays;
                            string url = configProvider?.NotificationDisplayUrl;

                            displayMessagesWebClient.SendDisplayMessage(displays, selectedLocation?.Id.ToString(), url);
                        }
                    }
                    break;

                // No field changes for this result, apart from UserMessage set above.
                case TransitionAttemptResult.AplicatiaSePoateInchideNuExistaBonInLucru:
                    break;
            }

            return response;
        }

        /// <summary>
        /// A null booking time counts as not yet due, so a reserved ticket without a time stays
        /// hidden and keeps being rechecked. DateTime.Parse uses the current culture and throws on
        /// text it cannot read. A time-only value such as "10:30" means today at 10:30, so at 10:29
        /// this returns false.
        /// </summary>
        private bool IsBookingTimeLessThanOrEqualNow(object bookingTime)
        {
            if (bookingTime == null)
            {
                return false;
            }
            else if (DateTime.Compare(DateTime.Parse(bookingTime.ToString().Trim().ToLower()), DateTime.Now) <= 0) //check if booking delay already finished to show booking time
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stopping also resets the count and shows "00:00".
        /// </summary>
        private void StopWaitingForClientTimer()
        {
            waitingForClientTimer.Stop();
            elapsedTime = 0;
            TimerCountdown = GetTimeFormat(elapsedTime);
        }

        /// <summary>
        /// Starting resets the count but does not refresh the display. The first tick shows
        /// "00:00".
        /// </summary>
        private void StartWaitingForClientTimer()
        {
            elapsedTime = 0;
            waitingForClientTimer.Start();
        }

        private void WaitingForClientTimer_tick(object? sender, EventArgs e)
        {
            // With the default limit of 180, the ticks show 00:00 through 03:00 over 181 ticks,
            // and the 182nd tick reaches the else branch.
            if (elapsedTime <= countdownInterval)
            {
                TimerCountdown = GetTimeFormat(elapsedTime);
                elapsedTime++;
            }
            else
            {
                // The timer is stopped and reset before the user is asked, so the answer decides
                // whether a fresh count begins.
                StopWaitingForClientTimer();
                if (StyleMessageBox.ShowMessage("Client neprezentat", "Doriți să închideți bonul pentru neprezentare\nsau doriți să mai așteptați?", CustomMessageBox.CustomMessageBoxType.AsteaptaAnuleaza)
                    == CustomMessageBox.CustomMessageBoxSelection.Asteapta)
                {
                    // Choosing Asteapta restarts a full wait from zero.
                    StartWaitingForClientTimer();
                    return;
                }

                // Any other choice reports the client as absent through the normal command path,
                // which also stops both timers.
                SendCommandToStateMachine(StateMachineCommand.ClientNotPresented, "Client neprezentat");
            }
        }
        /// <summary>
        /// The timer stops on every tick and restarts only while the stored booking is still in the
        /// future. Once the booking is due, the stored response is shown as a live ticket and the
        /// client wait count begins.
        /// </summary>
        private void CheckIsReservedOnLoop_Tick(object? sender, EventArgs e)
        {
            checkIsReservedOnLoop.Stop();

            if (lastResultForIsReserved != null)
            {
                if (lastResultForIsReserved.Body is NextTicketRoot root)
                {
                    if (!IsBookingTimeLessThanOrEqualNow(root.BookingTime))
                    {
                        checkIsReservedOnLoop.Start();
                    }
                    else
                    {
                        OraProgramare = root.BookingTime?.ToString();
                        ProgramareOnline = "Da";

                        Operation = root.OperationLang?.Ro;
                        OperationCount = root.OperationCount.ToString();
                        NumarBon = root.TicketNo;
                        Cui = root.Cui;
                        Cnp = root.Cnp?.ToString()?.Trim();
                        UserMessage = lastResultForIsReserved.Message;

                        var displays = root.Displays;
                        string url = configProvider?.NotificationDisplayUrl;

                        displayMessagesWebClient.SendDisplayMessage(displays, selectedLocation?.Id.ToString(), url);
                        StartWaitingForClientTimer();
                    }
                }
            }
        }

        /// <summary>
        /// Formats seconds as minutes and seconds, each padded to two digits. For example, 125
        /// gives 2 and 5, which shows as "02:05". Values of 6000 or more give three-digit minutes.
        /// </summary>
        private string GetTimeFormat(int time)
        {
            int minute = time / 60;
            int seconds = time % 60;

            string minuteString = minute < 10 ? $"0{minute}" : minute.ToString();
            string secondsString = seconds < 10 ? $"0{seconds}" : seconds.ToString();

            return minuteString + ":" + secondsString;
        }

        /// <summary>
        /// NumarGhiseu, UserMessage and the timer text are not touched here. Callers set
        /// UserMessage themselves.
        /// </summary>
        private void ClearUiFields()
        {
            Operation = "Denumire operațiune";
            OperationCount = string.Empty;
            NumarBon = string.Empty;
            OraProgramare = string.Empty;
            TicketStatus = string.Empty;
            ProgramareOnline = "";
            Cui = string.Empty;
            Cnp = string.Empty;
        }
    }
}
