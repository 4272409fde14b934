/*
 * Bundles a user name, a name, a start and end time and a callback into one mutable object, with
 * each public property reading and writing its matching internal field.
 */
using System;
using Xamarin.Forms;
using Microsoft.FSharp.Core;
using System.Net.Http;
using XLabs.Ioc;
using System.Net.Http.Headers;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Services;


namespace DalleNo.ViewModel
{
	public class ShareMeteogramMessage
	{
		internal string userName;
		internal string name;
		internal DateTime start;
		internal DateTime end;
		/// <summary>
		/// Nothing checks that end follows start or that the callback is set.
		/// </summary>
		internal Action action;

		public string UserName { get { return userName; } set { userName = value; } }
        public string Name { get { return name; } set { name = value; } }
        public DateTime Start { get { return start; } set { start = value; } }
        public DateTime End { get { return end; } set { end = value; } }
        public Action Action { get { return action; } set { action = value; } }
    }
}
