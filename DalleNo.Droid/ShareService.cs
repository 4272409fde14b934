/*
 * Shares a meteogram by publishing a ShareMeteogramMessage on MessagingCenter under the
 * "ShareMeteogram" key; a subscriber must register for that message type and key.
 */
using System;
using Xamarin.Forms;
using DalleNo.ViewModel;

namespace DalleNo.Droid
{
    public class ShareService : IShareService
    {
    	public void Share(string userName, string name, DateTime start, DateTime end, Action action)
        {
            MessagingCenter.Send<ShareMeteogramMessage>(new ShareMeteogramMessage { UserName = userName, Name = name, Start = start, End = end, Action = action }, "ShareMeteogram");     
        }
    }
}
