/*
 * Abstracts popup dialogs: OK/Cancel confirmations, text-entry prompts whose handler receives the
 * entered string, and alerts. The WithCancelCont variants add a callback for the cancel path, and
 * DisplayAlertAsync lets callers await a boolean answer.
 */
using System;
using System.Threading.Tasks;
using Microsoft.FSharp.Core;
using DalleNo.Meteogram;

namespace DalleNo.ViewModel
{
    [AllowNullLiteral]
    public interface IEntryPopupLoader
    {
        void ShowOkCancel(string title, Action okHandler);
        void ShowOkCancelWithCancelCont(string title, Action okHandler, Action cancelHandler);
        void ShowPopupFilled(string title, string placeholder, Action<string> handler);
        void ShowPopupFilledWithCancelCont(string title, string placeholder, Action<string> handler, Action cancelAction);
        void DisplayAlert(string title, string message);
        Task<bool> DisplayAlertAsync(string title, string message);
        void DisplayAlertTimeout(string title, string message); 
    }
}
