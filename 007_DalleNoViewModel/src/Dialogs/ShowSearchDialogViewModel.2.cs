using DalleNo.ViewModel.UITransition;
using XLabs.Ioc;
using Xamarin.Forms;
using AutocompleteService;

namespace DalleNo.ViewModel.Dialogs
{
    public partial class ShowSearchDialogViewModel : BaseViewModel
    {
        public ShowSearchDialogViewModel()
        {
            // closeDialog lives in another part of this partial class; the constructor only wires
            // the command to it.
            CloseCommand = new Command(() => closeDialog());
        }

        protected override void initialize()
        {
            base.initialize();
        }
    }
}
