/*
 * Search dialog whose constructor sets a ShowSearchDialogViewModel, with its watermark taken from
 * the localized "EnterCityName" string, as binding context before InitializeComponent builds the
 * XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DalleNo.ViewModel.Dialogs;
using XLabs.Ioc;
using DalleNo.ViewModel;
using DalleNo.SharedKernel.Generic;

namespace DalleNo.Views.Controls
{
	public partial class ShowSearchDialog_iOS : SearchDialog
	{
		public ShowSearchDialog_iOS()
		{
			var showSearchDialogViewModel = new ShowSearchDialogViewModel();
			showSearchDialogViewModel.Watermark = Resolver.Resolve<ILocalize>().GetString("EnterCityName");

			BindingContext = showSearchDialogViewModel;

			InitializeComponent();
		}

		/// <summary>
		/// Nothing to refresh here; the watermark is set once in the constructor.
		/// </summary>
		public override void InvalidateTextResources()
		{ }
	}
}
