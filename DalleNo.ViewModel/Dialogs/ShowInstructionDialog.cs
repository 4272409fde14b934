/*
 * Code-behind for an instruction dialog view. The constructor loads the XAML, then binds a view
 * model whose hide command calls UITransition.hideContent.
 */
using Microsoft.FSharp.Core;
using DalleNo.Resources;
using DalleNo.ViewModel;
using System.Resources;
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;

namespace DalleNo.ViewModel.Dialogs
{
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class ShowInstructionDialog : ContentView
    {        
        public ShowInstructionDialog()
        {
            InitializeComponent();
            BindingContext = new ShowInstuctionDialogViewModel { HideInstructionCommand = new Command(UITransition.hideContent) };
        }

        /// <summary>
        /// Step counter for the instructions, kept as a plain internal field.
        /// </summary>
        internal int InstructionStepIndex;
    }
}
