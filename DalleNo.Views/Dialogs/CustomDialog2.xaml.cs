/*
 * Popup page whose XAML bindings read from the CustomDialogViewModel passed in by the caller.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalleNo.ViewModel;
using XLabs.Ioc;

namespace DalleNo.Views.Dialogs
{
    public partial class CustomDialog2 : PopupPage
    {
        public CustomDialog2(CustomDialogViewModel vm)
        {
            // The view model is set before the XAML loads, so bindings resolve against it
            // immediately.
            BindingContext = vm;
            InitializeComponent();
        }
    }
}
