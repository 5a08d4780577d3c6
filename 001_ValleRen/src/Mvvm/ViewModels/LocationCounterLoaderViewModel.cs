/*
 * Shows a loading panel when a PresentLocationsCountersLoader message arrives and downloads the
 * locations list from the configured URL. It fades the panel in, with the progress bar following
 * the opacity. The download runs only once the show animation has ended. On success the panel
 * fades out and a LocationsCountersDownloadedMessage is broadcast. If the download yields null, a
 * message box is shown instead and nothing is broadcast.
 */
using Microsoft.Extensions.Logging;
using ValleRen.ActionOutcome.Messenger.Messages;
using ValleRen.ActionOutcome.OpacityAnimator;
using ValleRen.ActionOutcome.WebClient.JsonWebResponses;
using ValleRen.Contracts.Animator;
using ValleRen.Contracts.Configuration;
using ValleRen.Contracts.Messenger;
using ValleRen.Contracts.Mvvm.ViewModels;
using ValleRen.Contracts.WebClient;
using ValleRen.Services.Messenger.Messages;
using ValleRen.UserControls;
using System.Windows;

namespace ValleRen.Mvvm.ViewModels
{
    public class LocationCounterLoaderViewModel : Microsoft.VisualStudio.PlatformUI.ObservableObject, ILocationCounterLoaderViewModel
    {
        private readonly ILogger<LocationCounterLoaderViewModel> logger;
        private readonly IConfigProvider config;
        private readonly IMessageBus messageBus;
        private readonly IWebClient webClient;
        private readonly IAnimator animator;
        private double _opacity;
        private int _progressBarValue;
        private bool _isVisible;

        /// <summary>
        /// Set by DownloadData. It is read when the loaded message is built, so it must be assigned
        /// before the hide animation ends.
        /// </summary>
        private LocationsWebResponse? locations;
        private List<Counter>? counters;

        public LocationCounterLoaderViewModel(ILogger<LocationCounterLoaderViewModel> logger, IConfigProvider config, IMessageBus messageBus, IWebClient webClient, IAnimator animator)
        {
            this.logger = logger;
            this.config = config;
            this.messageBus = messageBus;
            this.webClient = webClient;
            this.animator = animator;

            this.messageBus?.RegisterChannel(MessageBusListener);
        }
        /// <summary>
        /// Raises change notification only when the value actually differs, while ProgressbarValue
        /// and IsVisible notify on every set.
        /// </summary>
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
        public int ProgressbarValue
        {
            get => _progressBarValue;
            set
            {
                _progressBarValue = value;
                NotifyPropertyChanged(nameof(ProgressbarValue));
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

        private void MessageBusListener(BaseActionMessage message)
        {
            // Any other message type is ignored, so this view model reacts only to the request to
            // present the loader.
            if (message.MessageType == BusMessageType.PresentLocationsCountersLoader)
            {
                // Reset before animating so a repeated presentation starts from an empty,
                // transparent panel rather than the previous end state.
                ProgressbarValue = 0;
                Opacity = 0;
                IsVisible = true;
                animator?.Animate(AnimatorAction.Show, o =>
                {
                    Opacity = o;
                    // Ties the bar to the fade. For example, an opacity of 0.5 gives 50, and the
                    // cast truncates, so 0.999 gives 99.
                    ProgressbarValue = (int)(o * 100);
                }, DownloadData);
            }
        }

        private void DownloadData()
        {
            IsVisible = false;
            var locationsUrl = config?.GetLocationsUrl;
            ProgressbarValue = 25;
            // Blocks until the web call completes, so the progress steps and the null check below
            // run in order after the response.
            this.locations = this.DownloadDataAsync<LocationsWebResponse>(locationsUrl!).GetAwaiter().GetResult();
            if (this.locations == null)
            {
                // The message box is raised through the application dispatcher so it is created on
                // the UI thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    StyleMessageBox.ShowMessage("Conexiune internet", "Nu există conexiune la internet.\nVă rugăm să contactați administratorul de sistem!", CustomMessageBox.CustomMessageBoxType.AmInteles);
                });
                return;
            }
            this.logger.LogInformation("Lista locatii descarcata cu succes");
            ProgressbarValue = 50;
            ProgressbarValue = 100;
            // EmitLocationsCountersLoaded is handed over as the follow-up, so listeners hear of
            // the data only after the fade-out.
            this.animator?.Animate(AnimatorAction.Hide, o =>
            {
                Opacity = o;
            }, EmitLocationsCountersLoaded);
        }

        private void EmitLocationsCountersLoaded()
        {
            // Locations is null here if the response object carried no list.
            LocationsCountersDownloadedMessage message = new LocationsCountersDownloadedMessage()
            {
                Locations = this.locations?.Locations,
                Counters = counters
            };
            this.messageBus?.BroadcastMessage(message);
        }
        private async Task<T> DownloadDataAsync<T>(string apiUrl) where T : new()
        {
            return await this.webClient.GetAsync<T>(apiUrl);
        }
    }
}
