// Stand-in for the AppLimit.NetSparkle update library (no package registry serves it). It holds
// only what the recovery utility calls: it reads an RSS appcast whose items carry an enclosure
// with a sparkle:version, compares the newest version with the running program's, and answers
// with Windows Forms messages.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using AppLimit.NetSparkle.Classes;

namespace AppLimit.NetSparkle
{
    public class Sparkle
    {
        private static readonly XNamespace SparkleNamespace = "http://www.andymatuschak.org/xml-namespaces/sparkle";

        private readonly string _appcastUrl;

        public Sparkle(string appcastUrl)
        {
            _appcastUrl = appcastUrl;
            Config = GetApplicationConfig();
        }

        public Uri SystemProfileUrl { get; set; }
        public System.Drawing.Image ApplicationIcon { get; set; }
        public System.Drawing.Icon ApplicationWindowIcon { get; set; }
        public NetSparkleConfiguration Config { get; private set; }

        /// <summary>
        /// Describes the running program.
        /// </summary>
        public NetSparkleConfiguration GetApplicationConfig()
        {
            var name = Assembly.GetEntryAssembly().GetName();
            return new NetSparkleConfiguration
            {
                ApplicationName = name.Name,
                InstalledVersion = name.Version,
                CheckForUpdate = true
            };
        }

        /// <summary>
        /// Sends the program's name, version and OS version to SystemProfileUrl in the background.
        /// </summary>
        public void UpdateSystemProfileInformation(NetSparkleConfiguration config)
        {
            var profileUrl = string.Format(CultureInfo.InvariantCulture, "{0}{1}appName={2}&appVersion={3}&osVersion={4}",
                SystemProfileUrl.AbsoluteUri, SystemProfileUrl.Query.Length == 0 ? "?" : "&", Uri.EscapeDataString(config.ApplicationName),
                config.InstalledVersion, Uri.EscapeDataString(Environment.OSVersion.VersionString));
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    using (var client = new WebClient())
                    {
                        client.DownloadString(profileUrl);
                    }
                }
                catch (WebException)
                {
                    // the profile is sent again at the next start
                }
            });
        }

        /// <summary>
        /// Checks the appcast once in the background and shows the update message when a newer
        /// version is there.
        /// </summary>
        public void StartLoop(bool doInitialCheck, bool forceInitialCheck)
        {
            if (!doInitialCheck)
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    NetSparkleAppCastItem item;
                    if (IsUpdateRequired(Config, out item, forceInitialCheck))
                    {
                        ShowUpdateNeededUI(item);
                    }
                }
                catch (Exception)
                {
                    // a broken appcast is read again at the next start
                }
            });
        }

        /// <summary>
        /// Downloads the appcast and sets <paramref name="item" /> to its newest item. Returns true
        /// when that item is newer than the installed version. A failed download sets
        /// NoInternetFound and ErrorCode and returns false. The stand-in checks whatever
        /// <paramref name="forceCheck" /> says.
        /// </summary>
        public bool IsUpdateRequired(NetSparkleConfiguration config, out NetSparkleAppCastItem item, bool forceCheck)
        {
            item = new NetSparkleAppCastItem();
            string appcast;
            try
            {
                using (var client = new WebClient())
                {
                    appcast = client.DownloadString(_appcastUrl);
                }
            }
            catch (WebException ex)
            {
                item.NoInternetFound = true;
                item.ErrorCode = (int)ex.Status;
                return false;
            }
            var newest = XDocument.Parse(appcast).Descendants("enclosure")
                .Where(enclosure => enclosure.Attribute(SparkleNamespace + "version") != null)
                .Select(enclosure => new NetSparkleAppCastItem
                {
                    Version = new Version((string)enclosure.Attribute(SparkleNamespace + "version")),
                    DownloadLink = (string)enclosure.Attribute("url")
                })
                .OrderByDescending(candidate => candidate.Version)
                .FirstOrDefault();
            if (newest == null)
            {
                return false;
            }
            item = newest;
            return newest.Version > config.InstalledVersion;
        }

        public void ShowUpdateNeededUI(NetSparkleAppCastItem item)
        {
            var answer = MessageBox.Show(string.Format(CultureInfo.CurrentCulture, "Version {0} is available. Do you want to download it now?", item.Version),
                "Update", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
            if (answer == DialogResult.Yes && !string.IsNullOrEmpty(item.DownloadLink))
            {
                Process.Start(item.DownloadLink);
            }
        }

        public void ShowInternetErrorUI(int errorCode)
        {
            MessageBox.Show(string.Format(CultureInfo.CurrentCulture, "The update server could not be reached (error {0}). Please check your internet connection.", errorCode),
                "Update", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public void ShowUpToDateUI()
        {
            MessageBox.Show("You already have the latest version.", "Update", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }

    public class NetSparkleAppCastItem
    {
        public Version Version { get; set; }
        public string DownloadLink { get; set; }
        public bool NoInternetFound { get; set; }
        public int ErrorCode { get; set; }
    }
}

namespace AppLimit.NetSparkle.Classes
{
    public class NetSparkleConfiguration
    {
        public string ApplicationName { get; set; }
        public Version InstalledVersion { get; set; }
        public bool CheckForUpdate { get; set; }
    }
}
