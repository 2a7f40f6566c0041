using System;
using System.Configuration;
using System.Net;

namespace Rallerix.SupportDLL.ServerControllers
{
    /// <summary>
    ///     Base of the controllers for the maker's servers. An appSettings key can point a server at
    ///     another URL.
    /// </summary>
    public abstract class DDSBase
    {
        private const string SupportUrl = "https://support.example/";

        public abstract HttpWebRequest GetHttpWebRequest();

        public abstract HttpWebRequest GetHttpWebRequest(Uri customOverrideUrl);

        /// <summary>
        ///     Gets the support site's page for <paramref name="topic" />.
        /// </summary>
        public static string GetSupportUrl(string topic)
        {
            return SupportUrl + topic;
        }

        /// <summary>
        ///     Makes a request to the URL in appSettings[<paramref name="overrideKey" />] when it is set,
        ///     else to <paramref name="serverUrl" />. An empty <paramref name="contentType" /> is not set.
        /// </summary>
        protected HttpWebRequest CreateWebRequest(Uri serverUrl, string overrideKey, string contentType, string method)
        {
            var overrideUrl = ConfigurationManager.AppSettings[overrideKey];
            var request = (HttpWebRequest)WebRequest.Create(string.IsNullOrEmpty(overrideUrl) ? serverUrl : new Uri(overrideUrl));
            request.Method = method;
            if (!string.IsNullOrEmpty(contentType))
            {
                request.ContentType = contentType;
            }
            return request;
        }
    }
}
