using System.Threading;
using Rg.Plugins.Popup.Services;

namespace DalleNo.Views
{
    /// <summary>
    /// Lets the spinner's cancel action cancel the token source handed in by whoever started the
    /// work.
    /// </summary>
    public class CancelSpinerListener : DalleNo.ViewModel.ICancelSpinerListener
    {
        CancellationTokenSource token;
        public CancelSpinerListener(CancellationTokenSource token)
        {
            this.token = token;
        }
        public void Cancel()
        {
            token.Cancel();
        }
    }
}
