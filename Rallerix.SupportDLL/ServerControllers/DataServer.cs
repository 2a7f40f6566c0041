using System;
using System.Net;

namespace Rallerix.SupportDLL.ServerControllers
{
    /// <summary>
    ///     The data server that takes the usage rows; DDSDataOverride points it at another URL.
    /// </summary>
    internal class DataServer : DDSBase
    {
        private const string OverrideKey = "DDSDataOverride";
        private const string ContentType = "application/json";

        private static readonly Uri ServerUrl = new Uri("https://data.example/cds/post.php");

        public override HttpWebRequest GetHttpWebRequest()
        {
            return GetHttpWebRequest(ServerUrl);
        }

        public override HttpWebRequest GetHttpWebRequest(Uri customOverrideUrl)
        {
            return CreateWebRequest(customOverrideUrl ?? ServerUrl, OverrideKey, ContentType, "POST");
        }
    }
}
