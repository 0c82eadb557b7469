using System.Windows;

namespace ProgramsAndUpdatesDesktop.Views
{
    /// <summary>
    /// Caliburn binds the button to the view model by its x:Name.
    /// </summary>
    public partial class DeleteHistoryView : Window
    {
        public DeleteHistoryView()
        {
            InitializeComponent();
        }
    }
}
