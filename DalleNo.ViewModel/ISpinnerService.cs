/*
 * Shows or hides a busy spinner, optionally titled or cancellable through a listener.
 */
using Microsoft.FSharp.Core;

namespace DalleNo.ViewModel
{
    [AllowNullLiteral]
    public interface ISpinnerService
    {
        void ShowSpinner();
        void ShowSpinner(string title);
        void ShowSpinner(ICancelSpinerListener listener);
        void HideSpinner();
    }
}
