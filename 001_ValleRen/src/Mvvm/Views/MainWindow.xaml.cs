/*
 * Code-behind for the main window; its constructor only loads the XAML-defined content through
 * InitializeComponent.
 */
using ValleRen.Contracts.Mvvm.Views;
using ValleRen.Mvvm.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace ValleRen.Mvvm.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IMainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
