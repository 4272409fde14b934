/*
 * Reports whether the device currently has network connectivity.
 */
using Microsoft.FSharp.Core;

namespace DalleNo.ViewModel
{
    [AllowNullLiteral]
    public interface IConnectivity
    {
        bool IsOnline();
    }
}
