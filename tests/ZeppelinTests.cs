/*
 * Tests for three parts of the recovery program. McuFile finds a firmware version string inside a
 * 153100-byte image. RecoveryLogger rows are stored and then posted by CdsClientManager to a local
 * HttpListener at the DDSDataOverride URL. AppUpdateServer requests go to their appSettings
 * override URL. The usage tests check both the JSON each posted row carries and that a row stays
 * stored until the server accepts it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Rallerix.SupportDLL;
using Xunit;
using Zeppelin;
using Zeppelin.Dds;

namespace RecoveryUtility.Tests
{
    public class McuFileTests
    {
        /// <summary>
        /// Builds a 153100-byte image filled with 0xFF and writes each text's characters as single
        /// bytes, starting at the offset in its key. Every text must fit inside the image, or the
        /// list indexer throws.
        /// </summary>
        private static McuFile Image(params KeyValuePair<int, string>[] texts)
        {
            var bytes = Enumerable.Repeat((byte)0xFF, 153100).ToList();
            foreach (var text in texts)
            {
                for (var i = 0; i < text.Value.Length; i++)
                {
                    bytes[text.Key + i] = (byte)text.Value[i];
                }
            }
            return McuFile.Create(bytes);
        }

        [Fact]
        public void VersionIsFoundNearAnOffset()
        {
            // The version starts 7 bytes past offset 111104 and is still found, so the search
            // scans a window near each offset rather than reading at the offset exactly.
            Assert.Equal("1.23 456", Image(new KeyValuePair<int, string>(111104 + 7, "1.23 456")).Version);
        }

        [Fact]
        public void NextOffsetIsTriedWhenAWindowHoldsAByteOutsideTheSet()
        {
            // The text at 111104 holds an x, a byte outside the accepted characters, so that
            // window is rejected. The valid text 13 bytes before 114086 is returned instead.
            var image = Image(new KeyValuePair<int, string>(111104, "1.2x 456"), new KeyValuePair<int, string>(114086 - 13, "2.01 000"));

            Assert.Equal("2.01 000", image.Version);
        }

        [Fact]
        public void VersionIsUnknownWhenNoWindowHoldsOne()
        {
            // An image that is all 0xFF gives the literal Unknown, not null or an empty string.
            Assert.Equal("Unknown", Image().Version);
        }
    }

    public class UsageRowTests : EntryAssemblyTest
    {
        /// <summary>
        /// The store folder is shared by every test and run, so PostStoredRows keeps only bodies
        /// carrying this instance's marker.
        /// </summary>
        private readonly string _marker = Guid.NewGuid().ToString("N");

        /// <summary>
        /// Posts the stored rows once to a local data server that answers <paramref name="status" />,
        /// and gives the bodies that carry this test's marker.
        /// </summary>
        private List<string> PostStoredRows(HttpStatusCode status)
        {
            var bodies = new List<string>();
            using (var listener = new HttpListener())
            {
                // The listener uses the same URL that DataServer posts to through its
                // DDSDataOverride key. HttpListener requires that value to be a full prefix ending
                // in a slash.
                listener.Prefixes.Add(ConfigurationManager.AppSettings["DDSDataOverride"]);
                listener.Start();
                // Answers every request with the given status until listener.Stop makes GetContext
                // throw, which ends the loop.
                var server = new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            var context = listener.GetContext();
                            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                            {
                                // bodies is written only on this thread and is read only after
                                // Join returns.
                                bodies.Add(reader.ReadToEnd());
                            }
                            context.Response.StatusCode = (int)status;
                            context.Response.Close(Encoding.UTF8.GetBytes("{\"status\":" + (int)status + "}"), false);
                        }
                    }
                    catch (Exception)
                    {
                        // the listener was stopped
                    }
                });
                server.Start();
                // With one attempt and no wait, every stored row is posted once and the call
                // returns. A 500 answer makes GetResponse throw, so PostRow keeps that row's file.
                CdsClientManager.Instance().PostUntilSuccessful(1, 0);
                listener.Stop();
                server.Join();
            }
            // For example, rows stored by the other test in this class are posted too but filtered
            // out here.
            return bodies.Where(body => body.Contains(_marker)).ToList();
        }

        [Fact]
        public void RowsArePostedToTheDataServer()
        {
            // The trailing CR LF on the version is expected to be stripped, as the
            // firmware_version check below shows.
            RecoveryLogger.Log("failed " + _marker, "1.23\r\n");
            RecoveryLogger.LogRecovery("recovered " + _marker, "4.56");

            var bodies = PostStoredRows(HttpStatusCode.OK);

            Assert.Equal(2, bodies.Count);
            var failed = bodies.Single(body => body.Contains("\"message\":\"failed " + _marker + "\""));
            var recovered = bodies.Single(body => body.Contains("\"message\":\"recovered " + _marker + "\""));
            Assert.StartsWith("{\"table\":\"recovery_pc\",\"data\":{", failed);
            Assert.Contains("\"firmware_version\":\"1.23\"", failed);
            Assert.Contains("\"recovery_success\":false", failed);
            Assert.Contains("\"firmware_version\":\"4.56\"", recovered);
            Assert.Contains("\"recovery_success\":true", recovered);
            Assert.Contains("\"clientGUID\":\"" + CdsClientManager.ClientGuid + "\"", recovered);
            // recovery_time is parsed as yyyy-MM-dd HH:mm:ss and compared with UtcNow. It must be
            // written in UTC, no later than now and at most a minute old.
            var time = DateTime.ParseExact(Regex.Match(recovered, "\"recovery_time\":\"([^\"]*)\"").Groups[1].Value, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            Assert.InRange(DateTime.UtcNow - time, TimeSpan.Zero, TimeSpan.FromMinutes(1));
            // A second post finds neither row, because each file the server accepted was deleted.
            Assert.Empty(PostStoredRows(HttpStatusCode.OK));
        }

        [Fact]
        public void RowsStayWhenTheServerAnswersAnError()
        {
            RecoveryLogger.Log("kept " + _marker);

            // The 500 answer leaves the row stored. The next OK post sends it and deletes it, and
            // a third post finds nothing.
            Assert.Single(PostStoredRows(HttpStatusCode.InternalServerError));
            Assert.Single(PostStoredRows(HttpStatusCode.OK));
            Assert.Empty(PostStoredRows(HttpStatusCode.OK));
        }
    }

    public class AppUpdateServerTests
    {
        [Fact]
        public void RequestsPostToTheOverrideUrl()
        {
            var overrideUrl = new Uri(ConfigurationManager.AppSettings["DDSAppUpdateOverride"]);

            // The test configuration sets the override key, so both the parameterless call and a
            // null custom URL are expected to reach the override URL.
            var request = new AppUpdateServer().GetHttpWebRequest();

            Assert.Equal("POST", request.Method);
            Assert.Equal(overrideUrl, request.RequestUri);
            Assert.Equal(overrideUrl, new AppUpdateServer().GetHttpWebRequest(null).RequestUri);
        }
    }
}
