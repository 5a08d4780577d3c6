/*
 * Routes each command to a handler method chosen by the current state. LoadMachine fills a
 * dictionary that maps every StateMachineState to one of four handlers and starts in StandBy. Each
 * assignment to State looks up and caches that state's handler, so the handler a command runs in
 * decides which method MoveNextState calls next. Handlers ask ITicketHandler for the work on the
 * server, choose the next state from the result, and return the response. LoadMachine must run
 * before MoveNextState; the one exception is CloseTheApplication, which is answered even on an
 * unloaded machine.
 */
using Microsoft.Extensions.Logging;
using ValleRen.ActionOutcome.FlowControlStateMachine;
using ValleRen.ActionOutcome.WebClient.JsonWebResponses;
using ValleRen.Contracts.FlowControlStateMachine;
using ValleRen.Services.Services.FlowControl.Helpers;
using System;
using System.Collections.Generic;

namespace ValleRen.Services.Services.FlowControlStateMachine
{
    public class StateMachine : IStateMachine
    {
        private readonly ILogger<StateMachine> logger;

        private readonly ITicketHandler ticketHandler;
        /// <summary>
        /// Change this only through the State setter, so that stateDelegate always matches it.
        /// </summary>
        private StateMachineState _state;
        /// <summary>
        /// Stays empty until LoadMachine runs, and MoveNextState reads a Count of 0 as "not
        /// loaded".
        /// </summary>
        private Dictionary<StateMachineState, StateDelegate> stateDictionary;
        /// <summary>
        /// Null until the first assignment to State; after that it is the handler that
        /// MoveNextState invokes.
        /// </summary>
        private StateDelegate stateDelegate;
        /// <summary>
        /// Makes LoadMachine run once; a second run would Add duplicate keys and throw
        /// ArgumentException.
        /// </summary>
        private bool machineLoaded = false;
        /// <summary>
        /// Both ids are captured once by LoadMachine and passed unchanged, possibly null, to the
        /// next-ticket and break calls.
        /// </summary>
        private int? locationId;
        private int? counterId;

        public StateMachine(ILogger<StateMachine> logger, 
            ITicketHandler ticketHandler)
        {
            this.logger = logger;
            this.ticketHandler = ticketHandler;
            stateDictionary = new Dictionary<StateMachineState, StateDelegate>();
        }

        public StateMachineState State
        {
            get => _state;
            // Throws KeyNotFoundException if set before LoadMachine, because the dictionary is
            // still empty.
            set 
            {
                _state = value;
                stateDelegate = stateDictionary[value];
            }
        }

        public void LoadMachine(int? locationId, int? counterId)
        {
            // Later calls are ignored entirely, including any new location and counter ids.
            if (machineLoaded)
            {
                return ;
            }

            machineLoaded = true;
            this.locationId = locationId;
            this.counterId = counterId;
            stateDictionary.Add(StateMachineState.StandBy, StandByState);
            stateDictionary.Add(StateMachineState.WaitingForClient, WaitingForClientState);
            stateDictionary.Add(StateMachineState.TicketWorkInProgress, TicketWorkInProgressState);
            stateDictionary.Add(StateMachineState.CounterBreak, CounterBreakState);

            // Must come after the Adds, since the setter looks StandBy up in the dictionary to
            // cache StandByState.
            State = StateMachineState.StandBy;
        }

        public StateMachineResponse MoveNextState(StateMachineCommand command)
        {
            // An unloaded machine can have no ticket in work, so closing is allowed; once loaded,
            // close goes through the current handler instead.
            if (command == StateMachineCommand.CloseTheApplication)
            {
                if (stateDictionary.Count == 0)
                {
                    return new StateMachineResponse(TransitionAttemptResult.AplicatiaSePoateInchideNuExistaBonInLucru);
                }
            }

            if (stateDictionary.Count == 0)
            {
                logger.LogError("The state machine was not loaded");
                throw new Exception("Load the machine first!");
            }

            // The handler may reassign State, so the next call can go to a different method.
            return stateDelegate?.Invoke(command);  
        }

        public StateMachineResponse StandByState(StateMachineCommand command)
        {
            StateMachineResponse result = default;
            #region Command
            switch (command)
            {
                case StateMachineCommand.MoveToNextTicket:
                    // The response from GetNextTicket decides the next state; any result not
                    // listed below leaves the machine in StandBy.
                    result = ticketHandler.GetNextTicket(locationId, counterId);
                    switch (result.Result)
                    {
                        case TransitionAttemptResult.NuExistaBonuriEmise:
                            State = StateMachineState.WaitingForClient;
                            break;

                        case TransitionAttemptResult.UrmatorulBon_Get_Ok:
                            if (result.Body is NextTicketRoot tRoot)
                            {
                                // For example, Status "InProgress" lowers to "inprogress" and
                                // moves to TicketWorkInProgress; a null Status, any other value or
                                // a body that is not a NextTicketRoot leaves StandBy unchanged.
                                switch (tRoot.Status?.ToLower())
                                {
                                    case "waitingforclient":
                                        State = StateMachineState.WaitingForClient;
                                        break;

                                    case "inprogress":
                                        State = StateMachineState.TicketWorkInProgress;
                                        break;
                                }
                            }
                            break;

                        // Previous-ticket results are mapped from the body's Status in the same
                        // way as a fresh ticket.
                        case TransitionAttemptResult.BonPrecedent_waitingForClient_Get_Ok:
                        case TransitionAttemptResult.BonPrecedent_inProgress_Get_Ok:
                            if (result.Body is NextTicketRoot spTRoot)
                            {
                                switch (spTRoot.Status?.ToLower())
                                {
                                    case "waitingforclient":
                                        State = StateMachineState.WaitingForClient;
                                        break;

                                    case "inprogress":
                                        State = StateMachineState.TicketWorkInProgress;
                                        break;
                                }
                            }
                            break;
                    }

                    // Repeats the NuExistaBonuriEmise transition done in the switch above, so
                    // the outcome is the same either way.
                    State = result.Result == TransitionAttemptResult.NuExistaBonuriEmise
                        ? StateMachineState.WaitingForClient : State;

                    return result;
                case StateMachineCommand.MoveCounterOnBreak:
                    result = ticketHandler.SetCounterOnBreak(locationId, counterId);

                    // The break is entered only on Pauza_Get_Ok; any other result keeps StandBy
                    // and returns that response to the caller.
                    State = result.Result == TransitionAttemptResult.Pauza_Get_Ok
                        ? StateMachineState.CounterBreak : State;
                    return result;
                case StateMachineCommand.CloseTheApplication:
                    return ClientClosesTheApplication();
            }
            #endregion

            // Any other command leaves the state unchanged and returns a result naming the
            // expected command.
            return TransitionAttemptResultEmitter.GetAttemptResult(TransitionAttemptResult.ExpectedUrmatorulBon);
        }

        public StateMachineResponse WaitingForClientState(StateMachineCommand command)
        {
            #region Command
            switch (command)
            {
                case StateMachineCommand.ClientNotPresented:
                    var outcomeReset = ticketHandler.SwitchToClientNotPresented();
                    // The move to StandBy happens whatever outcome the ticket handler reports.
                    State = StateMachineState.StandBy;
                    return outcomeReset;
                case StateMachineCommand.StartWorkingOnTicket:
                    var outcomeStart = ticketHandler.SwitchToStartWorkingOnTicket();
                    State = StateMachineState.TicketWorkInProgress;
                    return outcomeStart;
                case StateMachineCommand.CloseTheApplication:
                    return ClientClosesTheApplication();
            }
            #endregion

            return TransitionAttemptResultEmitter.GetAttemptResult(TransitionAttemptResult.ExpectedIncepeLucrul);
        }

        public StateMachineResponse TicketWorkInProgressState(StateMachineCommand command)
        {
            #region Command
            switch (command)
            {
                case StateMachineCommand.CancelTicket:
                    var outcomeCancel = ticketHandler.SwitchToCancelTicket();
                    // Cancel and finalize both return to StandBy unconditionally, whatever the
                    // handler's response.
                    State = StateMachineState.StandBy;
                    return outcomeCancel;
                case StateMachineCommand.FinalizedTicket:
                    var outcomeFinalize = ticketHandler.SwitchToFinalizedTicket();
                    State = StateMachineState.StandBy;
                    return outcomeFinalize;
                case StateMachineCommand.CloseTheApplication:
                    return ClientClosesTheApplication();
            }
            #endregion

            return TransitionAttemptResultEmitter.GetAttemptResult(TransitionAttemptResult.ExpectedAnuleazaBonOrBonFinalizat);
        }
        public StateMachineResponse CounterBreakState(StateMachineCommand command)
        {
            #region Command
            switch (command)
            {
                case StateMachineCommand.MoveToNextTicket:
                    // Leaving a break, Next is taken as StandBy takes it.
                    State = StateMachineState.StandBy;
                    // Called directly because the state is already StandBy here; if no ticket is
                    // obtained, the machine stays in StandBy rather than going back to
                    // CounterBreak.
                    return StandByState(command);
                case StateMachineCommand.CloseTheApplication:
                    return ClientClosesTheApplication();
            }
            #endregion

            // During a break only Next is accepted.
            return TransitionAttemptResultEmitter.GetAttemptResult(TransitionAttemptResult.ExpectedUrmatorulBon);
        }

        /// <summary>
        /// StandBy and CounterBreak have no open ticket, so closing is allowed; WaitingForClient
        /// and TicketWorkInProgress refuse. State is never changed here.
        /// </summary>
        public StateMachineResponse ClientClosesTheApplication()
        {
            switch (State)
            {
                case StateMachineState.StandBy:
                case StateMachineState.CounterBreak:
                    return TransitionAttemptResultEmitter.GetAttemptResult(TransitionAttemptResult.AplicatiaSePoateInchideNuExistaBonInLucru);
            }

            return TransitionAttemptResultEmitter.GetAttemptResult(TransitionAttemptResult.AplicatiaNuSePoateInchideExistaBonInLucru);
        }

        /// <summary>
        /// The signature that all four state handlers share, which lets them be stored in
        /// stateDictionary.
        /// </summary>
        private delegate StateMachineResponse StateDelegate(StateMachineCommand command);
    }
}
