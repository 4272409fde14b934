/*
 * Builds the search dialog view, gives it a fresh ShowSearchDialogViewModel as binding context,
 * and fills that model's placeholder text from the localized resources.
 */
using Xamarin.Forms;
using XLabs.Ioc;
using Microsoft.FSharp.Core;
using DalleNo.SharedKernel.Generic;

namespace DalleNo.ViewModel.Dialogs
{
  public partial class ShowSearchDialog : ContentView
  {
    public ShowSearchDialog()
    {
      InitializeComponent();
      BindingContext = new ShowSearchDialogViewModel();
      initStage = 1;
      InvalidateTextResources();
    }

    public void InvalidateTextResources()
    {
      if (this.initStage < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      // UnboxGeneric casts BindingContext back to the search view model, so this fails if the
      // context has been replaced with another type.
      LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<ShowSearchDialogViewModel>(this.BindingContext).Watermark = Resolver.Resolve<ILocalize>().GetString("EnterCityName");
    }
    
    internal int initStage;
  }
}
