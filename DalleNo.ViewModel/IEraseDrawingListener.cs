/*
 * Listener asked to erase the current drawing on request.
 */
using Microsoft.FSharp.Core;

namespace DalleNo.ViewModel
{
    [AllowNullLiteral]
    public interface IEraseDrawingListener
    {
        void Erase();
    }
}
