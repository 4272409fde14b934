/*
 * Shares a titled text covering a date range, then calls shareCont.
 */
using System;
using Microsoft.FSharp.Core;

namespace DalleNo.ViewModel
{
    [AllowNullLiteral]
    public interface IShareService
    {
        void Share(string title, string text, DateTime dateFrom, DateTime dateTo, Action shareCont);
    }
}
