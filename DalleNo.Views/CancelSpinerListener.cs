/*
 * Adapts a CancellationTokenSource to the view model's cancel-spinner interface; calling Cancel
 * cancels the source given at construction.
 */
using System.Threading;
using Rg.Plugins.Popup.Services;

namespace DalleNo.Views
{
    public class CancelSpinerListener : DalleNo.ViewModel.ICancelSpinerListener
    {
        CancellationTokenSource tokenSource;
        public CancelSpinerListener(CancellationTokenSource tokenSource)
        {
            this.tokenSource = tokenSource;
        }
        public void Cancel()
        {
            tokenSource.Cancel();
        }
    }
}
