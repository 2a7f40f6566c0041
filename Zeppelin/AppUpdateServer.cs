/*
 * Supplies the address and HTTP request for application update checks. Both overloads delegate to
 * the inherited CreateWebRequest with POST, the fixed OverrideKey and an empty string. The
 * parameterless form targets ServerUrl.
 */
using Rallerix.SupportDLL.ServerControllers;
using LogLib;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;

namespace Zeppelin
{
	// a custom DDSBase server for checking application update requests
	[SuppressMessage("ReSharper", "ConvertToAutoProperty")]
	internal class AppUpdateServer : DDSBase
	{
		public override HttpWebRequest GetHttpWebRequest ()
		{
			return CreateWebRequest(ServerUrl, OverrideKey, String.Empty, "POST");
		}

		/// <summary>
		/// A null override falls back to ServerUrl; any other Uri is used as given.
		/// </summary>
		public override HttpWebRequest GetHttpWebRequest (Uri customOverrideUrl)
		{
			if (customOverrideUrl == null)
			{
				return GetHttpWebRequest();
			}

			return CreateWebRequest(customOverrideUrl, OverrideKey, String.Empty, "POST");
		}

		internal readonly Uri ServerUrl = new Uri("https://updates.example/sparkle/getAppcast.php?app_string_id=win_zepp_recovery_v1");

        private const string OverrideKey = "DDSAppUpdateOverride";
	}
}
