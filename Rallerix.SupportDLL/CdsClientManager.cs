using System;
using System.IO;
using System.Text;
using System.Threading;
using LogLib;
using Rallerix.SupportDLL.ServerControllers;

namespace Rallerix.SupportDLL
{
    /// <summary>
    ///     The usage-reporting client: posts the rows stored by <see cref="CdsClientBase" /> to the
    ///     data server, one POST a row, and deletes each row the server accepted.
    /// </summary>
    public sealed class CdsClientManager
    {
        internal const string RowFileExtension = ".row";
        private const int PostIntervalMilliseconds = 60000;

        private static readonly CdsClientManager _instance = new CdsClientManager();
        private static readonly Lazy<Guid> _clientGuid = new Lazy<Guid>(LoadClientGuid);

        private readonly object _lockPost = new object();
        private Timer _postTimer;

        private CdsClientManager()
        {
        }

        public static CdsClientManager Instance()
        {
            return _instance;
        }

        /// <summary>
        ///     This installation's id, kept in the store folder and made on first use.
        /// </summary>
        public static Guid ClientGuid
        {
            get { return _clientGuid.Value; }
        }

        internal static string StoreFolder
        {
            get
            {
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Ixtemex & Norbetix", "Cds");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>
        ///     Starts posting the stored rows in the background.
        /// </summary>
        public void Start()
        {
            _postTimer = new Timer(state => PostStoredRows(), null, 0, PostIntervalMilliseconds);
        }

        public void Stop()
        {
            if (_postTimer != null)
            {
                _postTimer.Dispose();
                _postTimer = null;
            }
        }

        /// <summary>
        ///     Posts every stored row now; while rows remain and attempts are left, waits
        ///     <paramref name="secondsBetween" /> seconds and tries again.
        /// </summary>
        public void PostUntilSuccessful(int attempts, int secondsBetween)
        {
            for (var attempt = 1; PostStoredRows() && attempt < attempts; attempt++)
            {
                Thread.Sleep(TimeSpan.FromSeconds(secondsBetween));
            }
        }

        /// <summary>
        ///     Returns true when rows remain in the store.
        /// </summary>
        private bool PostStoredRows()
        {
            lock (_lockPost)
            {
                try
                {
                    var remaining = false;
                    foreach (var fileName in Directory.GetFiles(StoreFolder, "*" + RowFileExtension))
                    {
                        remaining |= !PostRow(fileName);
                    }
                    return remaining;
                }
                catch (Exception ex)
                {
                    Logger.LogErrorMessage(ex);
                    return true;
                }
            }
        }

        private static bool PostRow(string fileName)
        {
            try
            {
                var body = Encoding.UTF8.GetBytes((string)Serializer.Deserialize(fileName));
                var request = new DataServer().GetHttpWebRequest();
                using (var requestStream = request.GetRequestStream())
                {
                    requestStream.Write(body, 0, body.Length);
                }
                using (var response = request.GetResponse())
                {
                    Tools.ReadResponse(response);
                }
                File.Delete(fileName);
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogErrorMessage("CdsClientManager::PostRow:: {0} not posted : {1}", fileName, ex.Message);
                return false;
            }
        }

        private static Guid LoadClientGuid()
        {
            var fileName = Path.Combine(StoreFolder, "client.id");
            var clientGuid = Serializer.Deserialize(fileName) as Guid?;
            if (clientGuid == null)
            {
                clientGuid = Guid.NewGuid();
                Serializer.Serialize(fileName, clientGuid.Value);
            }
            return clientGuid.Value;
        }
    }
}
