namespace DalleNo.Subscriptions
{
    /// <summary>
    /// MessagingCenter message sent under the name "Purchased" once a subscription is bought.
    /// </summary>
    public class SubscriptionPurchasedMessage
    {
    }
}

// Named only by using directives (DalleNo.ViewModel/AppState.cs, DalleNo.Views/PointMeteogram.xaml.cs); nothing in them is used.
namespace DalleNo.Subscriptions.Domain { internal static class NamespaceMarker { } }
namespace DalleNo.Subscriptions.Validation { internal static class NamespaceMarker { } }
