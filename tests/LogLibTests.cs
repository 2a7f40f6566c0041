/*
 * Tests for LogLib. Logger writes a message category to the console and to log files in the temp
 * folder only when a switch has turned that category on. Serializer stores values in files whose
 * bytes do not show the value as UTF-8 text and reads back only some types. Tools parses hex,
 * picks an encoding, cuts substrings and checks file locks. The Logger tests capture the console
 * around each run, set switches, log, and close logging before the output is checked.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using LogLib;
using Xunit;

namespace RecoveryUtility.Tests
{
    public class LoggerTests : EntryAssemblyTest
    {
        /// <summary>
        /// ReadLog can match log files left by other runs, so each test instance's own marker tells
        /// its lines apart.
        /// </summary>
        private readonly string _marker = Guid.NewGuid().ToString("N");

        [Fact]
        public void SwitchesTurnOnOnlyTheirCategories()
        {
            var console = Capture(() =>
            {
                // The --a switch turns on the application category only. SetLoggingSettings
                // returns true here and false for an empty switch list.
                Assert.True(Logger.SetLoggingSettings(new[] { "--a" }));
                Logger.LogApplicationMessage("application {0}", _marker);
                Logger.LogLibraryMessage("library {0}", _marker);
                // Logging is closed inside Capture, before the console is put back and before
                // ReadLog opens the files.
                Logger.CloseLogging();
            });

            Assert.Contains("application " + _marker, console);
            Assert.DoesNotContain("library " + _marker, console);
            // The pattern begins with the entry assembly's name, which EntryAssemblyTest's static
            // constructor sets up for the test domain.
            var log = ReadLog("RecoveryUtility.Tests_*.log");
            Assert.Contains("application " + _marker, log);
            Assert.DoesNotContain("library " + _marker, log);
        }

        [Fact]
        public void DebugTurnsOnAllAndNoSwitchTurnsOnNone()
        {
            var console = Capture(() =>
            {
                // The debug switch turns on every category, so both the sparkle and the
                // registration lines are expected on the console.
                Assert.True(Logger.SetLoggingSettings(new[] { "debug" }));
                Logger.LogSparkleMessage("sparkle {0}", _marker);
                Logger.LogRegistrationMessage("reg {0}", _marker);
                Logger.CloseLogging();
                // With no switches the error message logged next is expected to stay off the
                // console, so error output also depends on a switch being set.
                Assert.False(Logger.SetLoggingSettings(new string[0]));
                Logger.LogErrorMessage("error {0}", _marker);
            });

            Assert.Contains("sparkle " + _marker, console);
            Assert.Contains("reg " + _marker, console);
            Assert.DoesNotContain("error " + _marker, console);
        }

        [Fact]
        public void FirmwareOutputGoesToItsOwnFile()
        {
            Capture(() =>
            {
                // The firmwareoutput switch sends firmware output to its own file, whose name adds
                // _firmware_ after the assembly name.
                Logger.SetLoggingSettings(new[] { "firmwareoutput" });
                Logger.LogFirmwareOutputMessage(_marker);
                Logger.CloseLogging();
            });

            Assert.Contains(_marker, ReadLog("RecoveryUtility.Tests_firmware_*.log"));
        }

        [Fact]
        public void ReadResponseLogsTheBodyUnderDds()
        {
            var console = Capture(() =>
            {
                // Under the dds switch, ReadResponse is expected to copy the response body to the
                // console unchanged; here the body is a JSON object carrying the marker.
                Logger.SetLoggingSettings(new[] { "dds" });
                Tools.ReadResponse(new MemoryStream(Encoding.UTF8.GetBytes("{\"answer\":\"" + _marker + "\"}")));
                Logger.CloseLogging();
            });

            Assert.Contains("{\"answer\":\"" + _marker + "\"}", console);
        }

        /// <summary>
        /// Redirects Console.Out to a StringWriter while the action runs and returns what was
        /// written. The finally puts the original writer back even when an assertion inside the
        /// action throws, so later tests do not write into a dead StringWriter.
        /// </summary>
        internal static string Capture(Action action)
        {
            var original = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(original);
            }
            return output.ToString();
        }

        private static string ReadLog(string pattern)
        {
            // Joins the text of every temp-folder file that matches the pattern. With no match the
            // result is an empty string, so a Contains assertion fails instead of throwing.
            return string.Join("", Directory.GetFiles(Path.GetTempPath(), pattern).Select(File.ReadAllText));
        }
    }

    public class SerializerTests
    {
        [Fact]
        public void StoreGivesTheValueBackAndHidesIt()
        {
            var fileName = Path.GetTempFileName();
            var value = "stored " + Guid.NewGuid();

            Serializer.Serialize(fileName, value);

            // The raw bytes, decoded as UTF-8, must not contain the value, so the value is not
            // stored as plain text.
            Assert.DoesNotContain(value, Encoding.UTF8.GetString(File.ReadAllBytes(fileName)));
            Assert.Equal(value, Serializer.Deserialize(fileName));
            File.Delete(fileName);
            // After the file is deleted, Deserialize gives null instead of throwing.
            // LoadClientGuid relies on this to make a new id on first use.
            Assert.Null(Serializer.Deserialize(fileName));
        }

        [Fact]
        public void StoreReadsOnlyTheTypesItHolds()
        {
            var fileName = Path.GetTempFileName();
            var clientGuid = Guid.NewGuid();

            Serializer.Serialize(fileName, clientGuid);
            // A Guid round-trips, as the client.id file needs. A Version is written without error
            // but is expected to make Deserialize throw.
            Assert.Equal(clientGuid, Serializer.Deserialize(fileName));
            Serializer.Serialize(fileName, new Version(1, 2));
            Assert.ThrowsAny<Exception>(() => Serializer.Deserialize(fileName));
            File.Delete(fileName);
        }

        [Fact]
        public void SerializeJsonWrapsTheData()
        {
            // The table name goes under the first key and the data under the second, which is the
            // shape CdsClientBase posts. Null data gives an empty string rather than a wrapper
            // holding null.
            Assert.Equal("{\"table\":\"recovery_pc\",\"data\":[1,2]}", Serializer.SerializeJson("recovery_pc", new[] { 1, 2 }, "table", "data"));
            Assert.Equal("", Serializer.SerializeJson("recovery_pc", null, "table", "data"));
        }
    }

    public class ToolsTests : EntryAssemblyTest
    {
        [Fact]
        public void StringToByteArrayReadsHexPairs()
        {
            // Pairs may be split by a dash or a space and use either letter case. An odd number of
            // hex digits throws InvalidCastException.
            Assert.Equal(new byte[] { 0x0A, 0x1B, 0xFF }, Tools.StringToByteArray("0A-1b ff"));
            Assert.Throws<InvalidCastException>(() => Tools.StringToByteArray("0A1"));
        }

        [Fact]
        public void GetEncodingUsedTellsUtf8FromWindows1252()
        {
            // The input is hex text, as for StringToByteArray. The two-byte value is expected to
            // give UTF-8 and the single byte code page 1252.
            Assert.Equal(Encoding.UTF8, Tools.GetEncodingUsed("C3A9"));
            Assert.Equal(1252, Tools.GetEncodingUsed("E9").CodePage);
        }

        [Fact]
        public void GetSubstringTakesTheTextBetweenTwoCharacters()
        {
            Assert.Equal("1.2", Tools.GetSubstring("version [1.2] found", '[', ']'));
            // Without the closing character the result is empty, not the rest of the text.
            Assert.Equal("", Tools.GetSubstring("version [1.2 found", '[', ']'));
        }

        [Fact]
        public void IsFileOpenWhileAStreamHoldsTheFile()
        {
            var fileName = Path.GetTempFileName();
            // FileShare.None makes every other open of the file fail, and IsFileOpen reports that
            // as true. After the stream is disposed and after the file is deleted it reports
            // false, so a missing file does not count as open.
            using (new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.True(Tools.IsFileOpen(fileName));
            }
            Assert.False(Tools.IsFileOpen(fileName));
            File.Delete(fileName);
            Assert.False(Tools.IsFileOpen(fileName));
        }

        [Fact]
        public void PresenceFlagsFollowAppSettings()
        {
            // The expected values come from the test project's appSettings, so changing that
            // configuration changes these results.
            Assert.True(Tools.DevSettings);
            Assert.False(Tools.ShowFactoryName);
        }
    }
}
