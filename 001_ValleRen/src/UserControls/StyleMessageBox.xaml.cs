/*
 * Modal message window with up to three IconButtons whose labels and visibility follow a
 * CustomMessageBoxType. ShowMessage builds the window, configures the buttons, listens to
 * SelectionPressed and blocks in ShowDialog until the window closes, then returns the last
 * selection reported. Each button's mouse-down handler maps the box type to a
 * CustomMessageBoxSelection, raises SelectionPressed and closes the window after a 500 ms delay.
 * The window is its own DataContext, so its XAML sees MessageBoxTitle and MessageBoxText, which
 * raise PropertyChanged.
 */
using ValleRen.Enums;
using ValleRen.UserControls.CustomButtons;
using ValleRen.UserControls.CustomMessageBox;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ValleRen.UserControls
{
    /// <summary>
    /// Interaction logic for StyleMessageBox.xaml
    /// </summary>
    public partial class StyleMessageBox : Window, INotifyPropertyChanged
    {
        private string _messageBoxText = string.Empty;
        private string _messageBoxTitle = string.Empty;
        private CustomMessageBoxType _messageBoxType;

        public StyleMessageBox()
        {
            this.InitializeComponent();
            // Clips using Width and Height as they stand right after InitializeComponent.
            ApplyRoundedCorners(this);
            this.DataContext = this;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Internal, so only code in this assembly, such as ShowMessage, can subscribe.
        /// </summary>
        internal event EventHandler<CustomMessageBoxSelectionEventArgs>? SelectionPressed;

        public string MessageBoxTitle
        {
            get
            {
                return _messageBoxTitle;
            }

            set
            {
                _messageBoxTitle = value;
                NotifyPropertyChanged(nameof(MessageBoxTitle));
            }
        }

        public string MessageBoxText
        {
            get
            {
                return _messageBoxText;
            }

            set
            {
                _messageBoxText = value;
                NotifyPropertyChanged(nameof(MessageBoxText));
            }
        }

        /// <summary>
        /// Plain property without change notification; the button handlers read it on each click to
        /// pick the reported selection.
        /// </summary>
        public CustomMessageBoxType MessageBoxType
        {
            get { return _messageBoxType; }
            set
            {
                _messageBoxType = value;
            }
        }

        public static CustomMessageBoxSelection ShowMessage(string title, string text, CustomMessageBoxType messageBoxType)
        {
            StyleMessageBox messageBox = new()
            {
                MessageBoxTitle = title,
                MessageBoxText = text,
                MessageBoxType = messageBoxType
            };

            // Buttons are found by their XAML names; any that are not found stay null and
            // ShowHideButtons skips them.
            IconButton? button1 = (IconButton?)messageBox.FindName("Button1");
            IconButton? button2 = (IconButton?)messageBox.FindName("Button2");
            IconButton? button3 = (IconButton?)messageBox.FindName("Button3");

            ShowHideButtons(messageBoxType, button1, button2, button3);

            // Returned when the window closes without SelectionPressed being raised, for example
            // after a Button1 click on a box type that its handler does not map.
            CustomMessageBoxSelection selection = CustomMessageBoxSelection.Asteapta;
            // Each event overwrites this local, so if several presses land before the delayed
            // close, the last one wins.
            messageBox.SelectionPressed += (s, e) =>
            {
                selection = e.Selection;
            };

            messageBox.Opacity = 1;
            // Blocks until Close runs from DelayCloseDialog or the window is closed in some other
            // way.
            messageBox.ShowDialog();

            return selection;
        }

        protected void NotifyPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Close the dialog window after a 500 msec delay.
        /// </summary>
        private void DelayCloseDialog()
        {
            // The sleep runs on a thread-pool thread so the UI stays responsive; Close is
            // marshalled back to the UI thread because window methods must run there.
            Task.Run(() =>
            {
                Thread.Sleep(500);
                Dispatcher.Invoke(() =>
                {
                    this.Close();
                });
            });
        }

        /// <summary>
        /// Apply a uniform round corner to all borders of the given window.
        /// </summary>
        /// <param name="window"></param>
        private static void ApplyRoundedCorners(Window window)
        {
            window.Background = System.Windows.Media.Brushes.Transparent;

            // Corners are rounded with a 20-unit radius in both directions over a rectangle of the
            // window's Width by Height.
            double radius = 20;
            RectangleGeometry region = new RectangleGeometry(new Rect(0, 0, window.Width, window.Height));
            region.RadiusX = radius;
            region.RadiusY = radius;

            window.Clip = region;
        }

        /// <summary>
        /// Show hide the buttons according to the selected window type.
        /// </summary>
        /// <param name="messageBoxType"></param>
        /// <param name="button1"></param>
        /// <param name="button2"></param>
        /// <param name="button3"></param>
        private static void ShowHideButtons(CustomMessageBoxType messageBoxType, IconButton? button1, IconButton? button2, IconButton? button3)
        {
            // AmInteles shows only Button3; AsteaptaAnuleaza and DaNu show Button1 and Button2
            // with their labels and hide Button3; any other type leaves the buttons as the XAML
            // defines them.
            switch (messageBoxType)
            {
                case CustomMessageBoxType.AmInteles:
                    if (button1 is not null)
                    {
                        button1.Visibility = Visibility.Collapsed;
                    }
                    if (button2 is not null)
                    {
                        button2.Visibility = Visibility.Collapsed;
                    }
                    if (button3 is not null)
                    {
                        button3.ButtonText = "Am inteles";
                        button3.Visibility = Visibility.Visible;
                    }
                    break;
                case CustomMessageBoxType.AsteaptaAnuleaza:
                    if (button1 is not null)
                    {
                        button1.ButtonText = "Așteaptă";
                        button1.Visibility = Visibility.Visible;
                    }
                    if (button2 is not null)
                    {
                        button2.ButtonText = "Anulează";
                        button2.Visibility = Visibility.Visible;
                    }
                    if (button3 is not null)
                    {
                        button3.Visibility = Visibility.Collapsed;
                    }
                    break;
                case CustomMessageBoxType.DaNu:
                    if (button1 is not null)
                    {
                        button1.ButtonText = "Da";
                        button1.Visibility = Visibility.Visible;
                    }
                    if (button2 is not null)
                    {
                        button2.ButtonText = "Nu";
                        button2.Visibility = Visibility.Visible;
                    }
                    if (button3 is not null)
                    {
                        button3.Visibility = Visibility.Collapsed;
                    }
                    break;
                default:
                    break;
            }
        }

        #region [Event Handlers]

        private void Button1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // AsteaptaAnuleaza reports Asteapta and DaNu reports Da; any other type raises no
            // event, so ShowMessage returns its default, yet the window still closes.
            switch (MessageBoxType)
            {
                case CustomMessageBoxType.AsteaptaAnuleaza:
                    SelectionPressed?.Invoke(this, new CustomMessageBoxSelectionEventArgs(CustomMessageBoxSelection.Asteapta));
                    break;
                case CustomMessageBoxType.DaNu:
                    SelectionPressed?.Invoke(this, new CustomMessageBoxSelectionEventArgs(CustomMessageBoxSelection.Da));
                    break;
                default:
                    break;
            }
            DelayCloseDialog();
        }

        private void Button2_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Unlike Button1, every type without its own case reports Anuleaza.
            switch (MessageBoxType)
            {
                case CustomMessageBoxType.AsteaptaAnuleaza:
                    SelectionPressed?.Invoke(this, new CustomMessageBoxSelectionEventArgs(CustomMessageBoxSelection.Anuleaza));
                    break;
                case CustomMessageBoxType.DaNu:
                    SelectionPressed?.Invoke(this, new CustomMessageBoxSelectionEventArgs(CustomMessageBoxSelection.Nu));
                    break;
                default:
                    SelectionPressed?.Invoke(this, new CustomMessageBoxSelectionEventArgs(CustomMessageBoxSelection.Anuleaza));
                    break;
            }
            DelayCloseDialog();
        }

        private void Button3_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Reports AmInteles whatever the box type is.
            SelectionPressed?.Invoke(this, new CustomMessageBoxSelectionEventArgs(CustomMessageBoxSelection.AmInteles));
            DelayCloseDialog();
        }

        #endregion //[Event Handlers]
    }
}
