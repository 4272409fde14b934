using DalleNo.ViewModel;
using Xamarin.Forms.Xaml;

namespace DalleNo.Views.Dialogs
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CustomDialog3
	{
		public CustomDialog3(CustomDialogViewModel vm)
		{
			// Set before InitializeComponent so that XAML bindings resolve against the view model
			// when created.
			BindingContext = vm;
			InitializeComponent();
		}
	}
}
