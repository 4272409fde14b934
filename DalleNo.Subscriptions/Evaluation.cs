/*
 * Decides from subscription purchase states whether to switch the app into or out of premium. A
 * cached premium flag triggers the premium transition at once, and then a background check only
 * looks for a reason to leave; otherwise the full check runs. Each check connects, reads "subs"
 * purchases, may call one callback, then disconnects.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.FSharp.Core;
using DalleNo.SharedKernel;
#nullable enable
namespace DalleNo.Subscriptions
{
  public static class Evaluation
  {
    public static System.Threading.Tasks.Task<Microsoft.FSharp.Core.Unit> checkPurchases(IInAppBilling billing, Microsoft.FSharp.Core.FSharpOption<bool> isPremium, System.Action transitionToPremium, System.Action transitionToNormal)
    {
      // A None option is treated as not premium.
      if (isPremium != null && isPremium.Value)
      {
        transitionToPremium();
        return Task.Run(() => leavePremiumIfCancelled(billing, transitionToNormal));
      }
      return Task.Run(() => evaluateSubscriptions(billing, transitionToPremium, transitionToNormal));
    }

    private static async Task<Unit> leavePremiumIfCancelled(IInAppBilling billing, System.Action transitionToNormal)
    {
      await billing.Connect();
      IReadOnlyList<Purchase> result = await billing.GetPurchases("subs");
      // An empty list changes nothing; every purchase must have state 1.
      if (result.Any() && result.All(x => x.PurchaseState == 1))
        transitionToNormal();
      billing.Disconnect();
      return null;
    }

    private static async Task<Unit> evaluateSubscriptions(IInAppBilling billing, System.Action transitionToPremium, System.Action transitionToNormal)
    {
      await billing.Connect();
      IReadOnlyList<Purchase> result = await billing.GetPurchases("subs");
      // One state-0 purchase is enough, whatever the others are.
      if (result.Any(x => x.PurchaseState == 0))
        transitionToPremium();
      else if (result.Any() && result.All(x => x.PurchaseState == 1))
        transitionToNormal();
      billing.Disconnect();
      return null;
    }
  }
}
