/*
 * Binds the delete dialog's two commands to its delete and close handlers and adds nothing to base
 * initialization.
 */
using XLabs.Ioc;
using Xamarin.Forms;

namespace DalleNo.ViewModel.Dialogs
{
    public partial class ShowDeleteDialogViewModel : BaseViewModel
    {
        public ShowDeleteDialogViewModel()
        {
            // Each lambda calls its handler only when the command executes.
            DeleteCommand = new Command(() => deleteTrack());
            CloseDialogCommand = new Command(() => closeForecastDialog());
        }

        protected override void initialize()
        {
            base.initialize();
        }
    }
}
