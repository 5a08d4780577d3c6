/*
 * Presents a location-and-counter picker when a PresentLocationCounterSelectorMessage arrives and
 * fades it in. It then restores the location last saved in Selections.json, found by Id. Making a
 * location current downloads that location's counters while a progress bar fades in and out and
 * the lists and button are disabled. Only the first counter list this instance loads restores the
 * saved counter; later lists start with none chosen. The select command checks both choices, fades
 * out, writes them to the file, and broadcasts a LocationCounterSelectedMessage.
 */
using Microsoft.Extensions.Logging;
using ValleRen.ActionOutcome.Messenger.Messages;
using ValleRen.ActionOutcome.Mvvm.ViewModels;
using ValleRen.ActionOutcome.OpacityAnimator;
using ValleRen.ActionOutcome.WebClient.JsonWebResponses;
using ValleRen.Commands;
using ValleRen.Contracts.Animator;
using ValleRen.Contracts.Configuration;
using ValleRen.Contracts.Messenger;
using ValleRen.Contracts.Mvvm.ViewModels;
using ValleRen.Contracts.WebClient;
using ValleRen.Services.Messenger.Messages;
using ValleRen.UserControls;
using System.IO;
using System.Text.Json;
using System.Windows;
using System.Windows.Data;
using Counter = ValleRen.ActionOutcome.WebClient.JsonWebResponses.Counter;
namespace ValleRen.Mvvm.ViewModels
{
    public class LocationCounterSelectorViewModel : Microsoft.VisualStudio.PlatformUI.ObservableObject, ILocationCounterSelectorViewModel
    {
        private readonly ILogger<LocationCounterSelectorViewModel> logger;
        private readonly IMessageBus messageBus;
        private readonly IAnimator animator;
        private readonly IConfigProvider configProvider;
        private readonly IWebClient webClient;
        private RelayCommand? _selectCommand;
        private double _opacity;
        private bool _isVisible;
        private CollectionView? _locations;
        private CollectionView? _counters;
        private int _progressBarValue;
        private double _progressBarOpacity;
        private bool _progressbarIsVisible;

        /// <summary>
        /// Read from the selections file. They are used only to find matching items by Id and
        /// CounterId, not as list items themselves.
        /// </summary>
        private Location? lastLocation;
        private Counter? lastCounter;
        /// <summary>
        /// Kept current by the CurrentChanged handlers and read by the select command and
        /// CheckSelections.
        /// </summary>
        private Location? selectedLocation;
        private Counter? selectedCounter;

        private bool _locationsEnabled = true;
        private bool _countersEnabled = true;
        private bool _selectButtonEnabled = true;
        /// <summary>
        /// Starts true and is cleared after the first counter load finishes. Nothing shown sets it
        /// back, so the saved counter is restored at most once per instance.
        /// </summary>
        private bool loadPreviousCounterSelection = true;

        public LocationCounterSelectorViewModel(ILogger<LocationCounterSelectorViewModel> logger, IMessageBus messageBus, IAnimator animator, IConfigProvider configProvider, IWebClient webClient)
        {
            this.logger = logger;
            this.messageBus = messageBus;
            this.animator = animator;
            this.configProvider = configProvider;
            this.webClient = webClient;

            this.messageBus?.RegisterChannel(MessageBusListener);
        }
        public double Opacity
        {
            get => _opacity;
            set
            {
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
        /// <summary>
        /// Created on first access and cached. Its can-execute predicate always returns true, so
        /// validation happens inside ExecuteSelectCommand.
        /// </summary>
        public RelayCommand SelectCommand
        {
            get
            {
                if (this._selectCommand is not null)
                {
                    return this._selectCommand;
                }
                else
                {
                    this._selectCommand = new RelayCommand(this.ExecuteSelectCommand, parameter => true);

                    return this._selectCommand;
                }
            }
        }
        public bool LocationsEnabled
        {
            get => this._locationsEnabled;
            set
            {
                this._locationsEnabled = value;
                NotifyPropertyChanged(nameof(LocationsEnabled));
            }
        }
        public bool CountersEnabled
        {
            get => this._countersEnabled;
            set
            {
                this._countersEnabled = value;
                NotifyPropertyChanged(nameof(CountersEnabled));
            }
        }
        public bool SelectButtonEnabled
        {
            get => this._selectButtonEnabled;
            set
            {
                this._selectButtonEnabled = value;
                NotifyPropertyChanged(nameof(SelectButtonEnabled));
            }
        }
        public CollectionView? Locations
        {
            get => _locations;
            set
            {
                _locations = value;
                NotifyPropertyChanged(nameof(Locations));
            }
        }
        public CollectionView? Counters
        {
            get => _counters;
            set
            {
                _counters = value;
                NotifyPropertyChanged(nameof(Counters));
            }
        }
        public int ProgressbarValue
        {
            get => _progressBarValue;
            set
            {
                _progressBarValue = value;
                NotifyPropertyChanged(nameof(ProgressbarValue));
            }
        }
        public double ProgressbarOpacity
        {
            get => _progressBarOpacity;
            set
            {
                _progressBarOpacity = value;
                NotifyPropertyChanged(nameof(ProgressbarOpacity));
            }
        }
        public bool ProgressbarIsVisible
        {
            get => _progressbarIsVisible;
            set
            {
                _progressbarIsVisible = value;
                NotifyPropertyChanged(nameof(ProgressbarIsVisible));
            }
        }

        private void MessageBusListener(BaseActionMessage message)
        {
            if (message is PresentLocationCounterSelectorMessage locationCounterSelectorMessage)
            {
                if (locationCounterSelectorMessage.Locations is not null)
                {
                    // A new view is built for every presentation, and the handler is attached to
                    // that new view.
                    this.Locations = new CollectionView(locationCounterSelectorMessage.Locations);
                    this.Locations.CurrentChanged += Locations_CurrentChanged;

                    // Loaded before the show animation so that LoadPreviouslySelectedLocation has
                    // the saved Id when the animation finishes.
                    var selections = LoadPreviousSelections();

                    lastLocation = selections.lastLocation;
                    lastCounter = selections.lastCounter;

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        return this.Locations?.MoveCurrentTo(-1);
                    });
                }
                // Both lists stay disabled until LoadCountersForLocation's hide animation
                // completes and re-enables them.
                LocationsEnabled = false;
                CountersEnabled = false;
                Opacity = 0;
                IsVisible = true;
                // LoadPreviouslySelectedLocation runs as the follow-up of the fade-in. Moving the
                // current location there fires Locations_CurrentChanged, which starts the counter
                // download.
                animator?.Animate(AnimatorAction.Show,
                    o =>
                    {
                        Opacity = o;
                    },
                    LoadPreviouslySelectedLocation
                );
            }
        }

        /// <summary>
        /// Returns nulls when the file is missing, empty or not valid JSON.
        /// </summary>
        private (Location? lastLocation, Counter? lastCounter) LoadPreviousSelections()
        {
            var selections = (lastLocation: (Location?)null, lastCounter: (Counter?)null);
            string jsonString = LoadSelectionString();
            if (string.IsNullOrEmpty(jsonString))
            {
                return selections;
            }
            // A JSON text of null also deserializes to a null result, which leaves both selections
            // null.
            PreviousLocationCounterSelections? result = null;
            try
            {
                result = JsonSerializer.Deserialize<PreviousLocationCounterSelections>(jsonString);
            }
            catch (JsonException ex)
            {
                this.logger?.LogError($"could not read previously selected location, counter file message: {ex.Message}");
            }
            if (result != null)
            {
                selections.lastLocation = result.LastLocation;
                selections.lastCounter = result.LastCounter;
            }
            return selections;

        }

        private string LoadSelectionString()
        {
            // Construct the file path for "Selections.json"
            string filePath = GetSelectionFilePath();

            // Check if the "Selections.json" file exists
            if (File.Exists(filePath))
            {
                // Read its contents
                return File.ReadAllText(filePath);
            }
            return string.Empty;
        }


        /// <summary>
        /// Returns true both when the file was deleted and when there was none. It returns false
        /// only when deletion threw, and StoreSelection then skips writing.
        /// </summary>
        private bool DeleteOldFile(string filePath)
        {

            // Check if the "Selections.json" file exists
            if (File.Exists(filePath))
            {
                // Delete the file
                try
                {
                    File.Delete(filePath);
                    return true;
                }
                catch (Exception ex) {
                    var errorMessage = $"could not delete previously selected location, counter file at path: {filePath} message: {ex.Message}";
                 this.logger?.LogError(errorMessage);
                    return false;
                }
                
            }
            return true;
        }

        /// <summary>
        /// A write failure is logged and swallowed, so the choice is simply not remembered for the
        /// next start.
        /// </summary>
        private void SaveNewFile(string filePath, String fileContent)
        {
            try
            {
                File.WriteAllText(filePath, fileContent);

            }
            catch (Exception ex) {
                var errorMessage = $"could not save new selected location, counter file at path: {filePath} message: {ex.Message}";
                this.logger?.LogError(errorMessage);
            }
        }
        /// <summary>
        /// The file sits in the application's base directory, so reading and writing both resolve
        /// to the same path.
        /// </summary>
        private string GetSelectionFilePath()
        {
            // Get the current base directory of the application
            string appDirectory = AppDomain.CurrentDomain.BaseDirectory;

            // Construct the file path for "Selections.json"
            string filePath = Path.Combine(appDirectory, "Selections.json");

            return filePath;
        }

        /// <summary>
        /// Fires for user choices and for the programmatic restore alike. A null current item, such
        /// as no position in the list, is ignored.
        /// </summary>
        private void Locations_CurrentChanged(object? sender, EventArgs e)
        {
            if (this.Locations is not null)
            {
                this.selectedLocation = (Location?)this.Locations.CurrentItem;

                if (this.selectedLocation is not null)
                {
                    LocationsEnabled = false;
                    CountersEnabled = false;
                    ProgressbarValue = 0;
                    // Every control is locked while counters load, so a second location change or
                    // a selection cannot start mid-download.
                    SelectButtonEnabled = false;
                    animator?.Animate(AnimatorAction.Show,
                       o =>
                       {
                           ProgressbarOpacity = o;
                       },
                    LoadCountersForLocation
                    );
                }
            }
        }

        private void Counters_CurrentChanged(object? sender, EventArgs e)
        {
            // Counter changes are ignored until a location has been chosen.
            if(this.selectedLocation is null) { return; }
            if (this.Counters is not null)
            {
                this.selectedCounter = (Counter?)this.Counters.CurrentItem;

            }
        }
        /// <summary>
        /// Progress reaches 30 and 60 in LoadCountersList and then 100 here, before the bar fades
        /// out.
        /// </summary>
        private void LoadCountersForLocation()
        {
            LoadCountersList();
            ProgressbarValue = 100;
            animator?.Animate(AnimatorAction.Hide,
                    o =>
                    {
                        ProgressbarOpacity = o;
                    },
                    () =>
                    {
                        LocationsEnabled = true;
                        CountersEnabled = true;
                        SelectButtonEnabled = true;

                        // On the first load the saved counter is matched in the new list. After
                        // that the new list is left without a selection.
                        if (loadPreviousCounterSelection)
                        {
                            this.loadPreviousCounterSelection = false;
                            LoadPreviouslySelectedCounter();
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // LoadCountersList has cleared selectedCounter, so this leaves no
                                // counter selected.
                                return this.Counters?.MoveCurrentTo(this.selectedCounter);
                            });
                        }

                    }
                  );
        }
        private void LoadCountersList()
        {
            // The {location_id} placeholder in the configured template is replaced by the selected
            // location's Id. For example, Id 7 puts "7" where the placeholder was.
            var countersUrl = this.configProvider?.GetCountersUrl.Replace("{location_id}", this.selectedLocation?.Id.ToString());
            this.ProgressbarValue = 30;
            // Blocks on the download so the view is built only after the response is in.
            var counters = this.DownloadDataAsync<List<Counter>>(countersUrl!).GetAwaiter().GetResult();
            this.ProgressbarValue = 60;
            // A null result gives an empty view, as an empty downloaded list does.
            Counters = new CollectionView(counters ?? new List<Counter>());
            // The handler is attached to each new view because the previous Counters view is
            // replaced, not refilled.
            Counters.CurrentChanged += Counters_CurrentChanged;
            // Cleared because a counter from the previous location's list must not survive into
            // the new one.
            this.selectedCounter = null;
            Application.Current.Dispatcher.Invoke(() =>
            {
                return this.Counters?.MoveCurrentTo(-1);
            });
        }

        /// <summary>
        /// Matching by Id is needed because the saved location is a separate deserialized object,
        /// not an item of the current view. If no item matches, nothing is made current and no
        /// counters are loaded.
        /// </summary>
        private void LoadPreviouslySelectedLocation()
        {
            // Find the corresponding object in the list
            var foundInList = this.Locations?.Cast<Location>().ToList()
               .FirstOrDefault(l => l.Id == lastLocation?.Id);

            // If found, move the CollectionView's CurrentItem pointer
            if (foundInList != null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    return this.Locations?.MoveCurrentTo(foundInList);
                });
            }
        }
        /// <summary>
        /// Counters are matched by CounterId for the same reason. An unmatched saved counter leaves
        /// the selection empty.
        /// </summary>
        private void LoadPreviouslySelectedCounter()
        {
            // Find the corresponding object in the list
            var foundInList = this.Counters?.Cast<Counter>().ToList()
               .FirstOrDefault(l => l.CounterId == lastCounter?.CounterId);

            // If found, move the CollectionView's CurrentItem pointer
            if (foundInList != null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    return this.Counters?.MoveCurrentTo(foundInList);
                });
            }
        }
        private async Task<T> DownloadDataAsync<T>(string apiUrl) where T : new()
        {
            return await this.webClient.GetAsync<T>(apiUrl);
        }

        /// <summary>
        /// CheckSelections reports a missing choice and stops before any animation runs.
        /// </summary>
        private void ExecuteSelectCommand(Object? parameter)
        {
            if (!CheckSelections())
            {
                return;
            }
            animator?.Animate(AnimatorAction.Hide,
               o =>
               {
                   Opacity = o;
               },
               () =>
               {
                   // The panel is hidden and the choice stored only after the fade-out has ended.
                   // The broadcast comes last.
                   IsVisible = false;
                   if (selectedLocation is not null && selectedCounter is not null)
                   {
                       StoreSelection(selectedLocation, selectedCounter);
                   }
                   var locationCounterSelectedMessage = new LocationCounterSelectedMessage()
                   {
                       Location = this.selectedLocation,
                       Ghiseu = this.selectedCounter
                   };
                   this.messageBus?.BroadcastMessage(locationCounterSelectedMessage);
               }
            );


        }

        /// <summary>
        /// The old file is removed before writing. If removal fails, nothing new is written and the
        /// old file stays in place.
        /// </summary>
        private void StoreSelection(Location location, Counter counter)
        {
            string filePath = GetSelectionFilePath();

            var isOldFileDeleted = DeleteOldFile(filePath);
            if (isOldFileDeleted)
            {
                var selections = new PreviousLocationCounterSelections();
                selections.LastLocation = location;
                selections.LastCounter = counter;

                // Indented output keeps the saved file readable. LoadPreviousSelections reads
                // either form.
                var options = new JsonSerializerOptions { WriteIndented = true };
                var jsonString = JsonSerializer.Serialize(selections, options);

                SaveNewFile(filePath,jsonString);
            }

        }

        /// <summary>
        /// The location is checked first, so at most one message is shown per attempt.
        /// </summary>
        private bool CheckSelections()
        {
            if (this.selectedLocation is null)
            {
                StyleMessageBox.ShowMessage("Selecție", "Vă rugăm să selectați o locație!", CustomMessageBox.CustomMessageBoxType.AmInteles);
                return false;
            }
            if (this.selectedCounter is null)
            {
                StyleMessageBox.ShowMessage("Selecție", "Vă rugăm să selectați un ghișeu!", CustomMessageBox.CustomMessageBoxType.AmInteles);
                return false;
            }
            return true;
        }
    }
}
