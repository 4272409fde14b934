/*
 * Holds the command that hides the instruction dialog, as a plain property that raises no change
 * notification.
 */
using Microsoft.FSharp.Core;
using System.Windows.Input;

namespace DalleNo.ViewModel.Dialogs
{
  public class ShowInstuctionDialogViewModel
  {
    internal ICommand hideInstructionCommand;
    
    public ICommand HideInstructionCommand
    {
      get
      {
        return hideInstructionCommand;
      }
      set
      {
        hideInstructionCommand = value;
      }
    }
  }
}
