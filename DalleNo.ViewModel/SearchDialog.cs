/*
 * Abstract base for search dialog views; subclasses must reload their localized text resources.
 */
using Microsoft.FSharp.Core;
using DalleNo.ViewModel;
using Xamarin.Forms;

namespace DalleNo.ViewModel
{
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    [AbstractClass]
    public abstract class SearchDialog : ContentView
    {
        //Abstract
        public abstract void InvalidateTextResources();
    }
}
