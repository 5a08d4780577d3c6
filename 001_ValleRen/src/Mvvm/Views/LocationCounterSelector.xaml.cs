using System.Windows.Controls;

namespace ValleRen.Mvvm.Views
{
    /// <summary>
    /// Interaction logic for LocationCounterSelector.xaml
    /// </summary>
    public partial class LocationCounterSelector : UserControl
    {
        /// <summary>
        /// Code-behind only; its DataContext is set by App once the main window has rendered.
        /// </summary>
        public LocationCounterSelector()
        {
            InitializeComponent();
        }
    }
}
