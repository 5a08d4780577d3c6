using System.Windows.Controls;

namespace ValleRen.Mvvm.Views
{
    /// <summary>
    /// Interaction logic for TicketProcessor.xaml
    /// </summary>
    public partial class TicketProcessor : UserControl
    {
        /// <summary>
        /// Field names in the XAML are kept as declared, since x:Name generates members that code
        /// may reference by name.
        /// </summary>
        public TicketProcessor()
        {
            InitializeComponent();
        }
    }
}
