using System.Windows.Controls;

namespace ValleRen.Mvvm.Views
{
    /// <summary>
    /// Interaction logic for LocationCounterLoader.xaml
    /// </summary>
    public partial class LocationCounterLoader : UserControl
    {
        /// <summary>
        /// Code-behind only; the XAML shows an indeterminate progress bar while data loads.
        /// </summary>
        public LocationCounterLoader()
        {
            InitializeComponent();
        }
    }
}
