/*
 * Button control that shows a text label and an icon chosen by its Action, and plays a short
 * fade-out and fade-in on mouse down. Setting Action loads an embedded PNG through a pack URI and
 * raises PropertyChanged, while ButtonText writes straight to the text block. The fade runs on a
 * thread-pool task that pushes each opacity value back to the UI thread through the Dispatcher.
 */
using ValleRen.Enums;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace ValleRen.UserControls.CustomButtons
{
    /// <summary>
    /// Interaction logic for IconButton.xaml
    /// </summary>
    public partial class IconButton : UserControl
    {
        private string _buttonText = string.Empty;
        private CustomButtonAction _action;

        public IconButton()
        {
            InitializeComponent();
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        #region [Properties]
        public string ButtonText
        {
            get { return _buttonText; }
            set
            {
                _buttonText = value;
                // Writes directly to the control without raising PropertyChanged.
                ContentTextBlock.Text = value;
            }
        }

        public CustomButtonAction Action
        {
            get { return _action; }
            set
            {
                _action = value;
                // GetButtonImage throws for NotSet or an unknown value, so such an assignment
                // fails before the image changes.
                var iconUri = GetButtonImage(_action);
                ImageControl.Source = new BitmapImage(new Uri(iconUri));

                NotifyPropertyChanged(nameof(Action));
            }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            int maxSteps = 100;
            int step = 0;

            // Each of 100 steps sleeps 2 ms and sets opacity synchronously on the UI thread: steps
            // 0 to 49 give 1 - 0.01*step (1.0 down to 0.51), and steps 50 to 99 give 0.01*step
            // (0.50 up to 0.99).
            Task.Run(() =>
            {
                while (step < maxSteps)
                {
                    Thread.Sleep(2);
                    double opacityStep = 0.01 * step;
                    if (step < maxSteps / 2)
                    {
                        opacityStep = 1 - opacityStep;
                    }

                    this.Dispatcher.Invoke(() =>
                    {
                        return this.Opacity = opacityStep;
                    });
                    step += 1;
                }
            });

            // Runs on the UI thread right after the task is queued, not after the fade finishes.
            this.Opacity = 1;
        }

        /// <summary>
        /// Resolves a pack URI to an embedded graphic in the ValleRen assembly.
        /// </summary>
        private string GetButtonImage(CustomButtonAction action)
        {
            // Pack URI rooted at the Graphics folder in the ValleRen assembly's resources.
            string prefix = @"pack://application:,,,/ValleRen;component/Graphics/";
            string uri = action switch
            {
                CustomButtonAction.NextAction => prefix + "Icon_Urmatorul_bon@2x.png",
                CustomButtonAction.BeginAction => prefix + "icon_incepe_lucrul@2x.png",
                CustomButtonAction.CancelAction => prefix + "icon_anuleaza_bon@2x.png",
                CustomButtonAction.FinalizeAction => prefix + "Icon_bon_finalizat@2x.png",
                CustomButtonAction.BreakAction => prefix + "Icon_in_pauza@2x.png",
                CustomButtonAction.NotSet => throw new Exception("Button Action not Set!"),
                _ => throw new ArgumentOutOfRangeException(nameof(action)),
            };

            return uri;
        }

        private void NotifyPropertyChanged(String prop)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        #endregion [Properties]
    }
}
