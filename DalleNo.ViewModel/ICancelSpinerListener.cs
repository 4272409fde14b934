/*
 * Callback fired when the user cancels a running spinner.
 */
using Microsoft.FSharp.Core;

namespace DalleNo.ViewModel
{
    [AllowNullLiteral]
    public interface ICancelSpinerListener
    {
        void Cancel();
    }
}
