using System.Windows.Input;

namespace DalleNo.ViewModel
{
    /// <summary>
    /// The title, text and buttons of the custom popup dialogs (information, entry, confirmation).
    /// </summary>
    public class CustomDialogViewModel
    {
        public string DialogTitle { get; set; }
        public string DialogText { get; set; }
        public ICommand OkCommand { get; set; }
        public ICommand CancelCommand { get; set; }
    }
}
