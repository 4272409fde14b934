// Stand-in for the Rg.Plugins.Popup library: popup pages shown over the current page, kept on a popup stack; Pushed and
// Popped tell the platform's side (which draws them) when a page comes and goes.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;

namespace Rg.Plugins.Popup
{
    /// <summary>Platform start-up of the popup host; this stand-in has no native layer to install.</summary>
    public static class Popup
    {
        public static void Init(object context = null) { }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage { }
}

namespace Rg.Plugins.Popup.Events
{
    public class PopupNavigationEventArgs : EventArgs
    {
        public PopupNavigationEventArgs(PopupPage page) { Page = page; }
        public PopupPage Page { get; }
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        event EventHandler<PopupNavigationEventArgs> Pushed;
        event EventHandler<PopupNavigationEventArgs> Popped;
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Navigation
{
    /// <summary>The popup stack: a pushed page appears on top, a popped one disappears (on the main thread, as pages need).</summary>
    public class PopupNavigationImpl : IPopupNavigation
    {
        readonly List<PopupPage> stack = new List<PopupPage>();

        public event EventHandler<PopupNavigationEventArgs> Pushed, Popped;

        public IReadOnlyList<PopupPage> PopupStack => stack.AsReadOnly();

        public Task PushAsync(PopupPage page, bool animate = true) => Device.InvokeOnMainThreadAsync(() =>
        {
            stack.Add(page);
            Pushed?.Invoke(this, new PopupNavigationEventArgs(page));
            page.SendAppearing();
        });

        public Task PopAsync(bool animate = true) => Device.InvokeOnMainThreadAsync(() =>
        {
            var page = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            page.SendDisappearing();
            Popped?.Invoke(this, new PopupNavigationEventArgs(page));
        });

        public async Task PopAllAsync(bool animate = true)
        {
            while (stack.Count > 0) await PopAsync(animate);
        }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new Navigation.PopupNavigationImpl();

        public static Task PushAsync(PopupPage page, bool animate = true) => Instance.PushAsync(page, animate);
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    /// <summary>The app imports this namespace but calls none of its extensions.</summary>
    public static class NavigationExtensions { }
}
