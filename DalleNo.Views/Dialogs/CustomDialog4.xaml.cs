/*
 * Popup page that binds its XAML to the given dialog view model, assigned before
 * InitializeComponent builds the bindings.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalleNo.ViewModel;

namespace DalleNo.Views.Dialogs
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CustomDialog4 : PopupPage
	{
	    public CustomDialog4 (CustomDialogViewModel vm)
	    {
	        BindingContext = vm;
            InitializeComponent();
		}
	}
}
