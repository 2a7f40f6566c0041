/*
 * Writes timestamped lines to the console in a colour per category and, once SetLoggingSettings
 * has run, writes the same lines to a per-run log file in the temp folder. There are eight
 * categories, and each has its own on/off flag. Every public Log method checks its flag and passes
 * the text to LogMessage, which formats it, appends it to the file under LockLogFile and then
 * writes it to the console. All flags start false, so nothing is logged until SetLoggingSettings
 * turns some on, and CloseLogging turns them all off again and closes the file. Raw firmware
 * output goes to a second file through its own lock.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace LogLib
{
    public static class Logger
    {
        /// <summary>
        /// Category ids passed to LogMessage; SetConsoleColor maps each one to a console colour.
        /// </summary>
        private const int CException    = 0;
        private const int CApplication  = 1;
        private const int CLibrary      = 2;
        private const int CFirmware     = 3;
        private const int CFirmwareOutput = 4;
        private const int CDds          = 5;
        private const int CRegistration = 6;
        private const int CSparkle      = 7;


        /// <summary>
        /// Serialises writes to _logWriter across threads; the firmware file uses
        /// LockFirmwareLogFile, so writes to one file do not wait on the other.
        /// </summary>
        private static readonly object LockLogFile;

        private static bool LibraryLogsEnabled { get; set; }
        private static bool ApplicationLogsEnabled { get; set; }
        private static bool ErrorLogsEnabled { get; set; }
        private static bool FirmwareLogsEnabled { get; set; }
        private static bool FirmwareOutputLogsEnabled { get; set; }
        private static bool DdsLogsEnabled { get; set; }
        private static bool RegistrationLogsEnabled { get; set; }
        private static bool SparkleLogsEnabled { get; set; }


        private static readonly string LogFileName;
        private static readonly string LogFirmwareFileName;
        private static readonly object LockFirmwareLogFile;

        /// <summary>
        /// Stays null until SetLoggingSettings opens the log file; InternalLogMsg drops text while
        /// it is null.
        /// </summary>
        private static StreamWriter _logWriter;


        /// <summary>
        /// Both file names carry the process name and the start time to the minute, so a run
        /// started within the same minute as an earlier one deletes that run's files and then
        /// reuses the names.
        /// </summary>
        static Logger()
        {
            LockLogFile = new object();
            LockFirmwareLogFile = new object();
            var entryAssembly = Assembly.GetEntryAssembly();
            // Falls back to the process name when there is no managed entry assembly.
            var processName = entryAssembly != null ? entryAssembly.GetName().Name : Process.GetCurrentProcess().ProcessName;
            var dateString = DateTime.Now.ToString("yyyy-MM-dd_HH-mm");
            LogFileName = Path.Combine(Path.GetTempPath(), string.Format("{0}_{1}.log", processName, dateString));
            LogFirmwareFileName = Path.Combine(Path.GetTempPath(), string.Format("{0}_firmware_{1}.log", processName, dateString));
            if (File.Exists(LogFileName))
            {
                File.Delete(LogFileName);
            }
            if (File.Exists(LogFirmwareFileName))
            {
                File.Delete(LogFirmwareFileName);
            }
        }

        public static void LogApplicationMessage(string input, params object[] value)
        {
            if (!ApplicationLogsEnabled)
            {
                return;
            }
            LogMessage(CApplication, input, value);
        }

        public static void LogLibraryMessage(string input, params object[] value)
        {
            if (!LibraryLogsEnabled)
            {
                return;
            }
            LogMessage(CLibrary, input, value);
        }

        public static void LogErrorMessage(string errorInput, params object[] value)
        {
            if (!ErrorLogsEnabled)
            {
                return;
            }
            LogMessage(CException, errorInput, value);
        }

        public static void LogErrorMessage(Exception ex)
        {
            if (!ErrorLogsEnabled)
            {
                return;
            }
            if (ex != null)
            {
                LogMessage(CException, ex.ToString());
            }
        }

        public static void LogFirmwareMessage(string input, params object[] value)
        {
            if (!FirmwareLogsEnabled)
            {
                return;
            }
            LogMessage(CFirmware, input, value);
        }

        public static void LogFirmwareOutputMessage(string input, params object[] value)
        {
            if (!FirmwareOutputLogsEnabled)
            {
                return;
            }

            // The prefix is added before formatting, so placeholders in input are still filled
            // from value for the console and the main log. The firmware file below gets the raw
            // input instead, with no timestamp and with its placeholders unfilled.
            LogMessage(CFirmwareOutput, string.Format(CultureInfo.InvariantCulture, "fw:output:: {0}", input), value);
            input += Environment.NewLine;
            InternalLogFwOutput(input);
        }

        public static void LogDdsMessage(string input, params object[] value)
        {
            if (!DdsLogsEnabled)
            {
                return;
            }
            LogMessage(CDds, input, value);
        }

        public static void LogRegistrationMessage(string input, params object[] value)
        {
            if (!RegistrationLogsEnabled)
            {
                return;
            }
            LogMessage(CRegistration, input, value);
        }

        public static void LogSparkleMessage(string input, params object[] value)
        {
            if (!SparkleLogsEnabled)
            {
                return;
            }
            LogMessage(CSparkle, input, value);
        }


        /// <summary>
        /// Logs the strings as one application line. For the inputs a, b and c the loop builds
        /// ",{0} ,{1} ,{2} ", and Substring(1) drops the leading comma, giving "{0} ,{1} ,{2} ", so
        /// the line reads "a ,b ,c ".
        /// </summary>
        public static void LogMessageArray(params string[] inputs)
        {
            if (inputs == null || inputs.Length == 0)
            {
                return;
            }
            var format = string.Empty;
            for (var i = 0; i < inputs.Length; i++)
            {
                format += ",{" + i.ToString(CultureInfo.InvariantCulture) + "} ";
            }
            LogApplicationMessage(format.Substring(1), inputs);

        }
        
        /// <summary>
        /// An argument of "debug" or "--d" turns every category on. Otherwise all categories are
        /// reset to off and each matched word or short flag turns one on. An empty array returns
        /// false without opening the file, while any non-empty array opens the file and returns
        /// true even if no argument matched. Because "--d" is caught by the first test, inside the
        /// else branch only "dds" can turn on the dds category.
        /// </summary>
        public static bool SetLoggingSettings(string[] args)
        {
            if (args.Contains("debug") || args.Contains("--d"))
            {
                ChangeAllLoggingTo(true);
                _logWriter = File.CreateText(LogFileName);
            }
            else
            {
                ChangeAllLoggingTo(false);
                if (args == null || args.Length == 0)
                {
                    return false;
                }

                _logWriter = File.CreateText(LogFileName);

                if (args.Contains("application") || args.Contains("--a"))
                {
                    ApplicationLogsEnabled = true;
                }
                if (args.Contains("firmware") || args.Contains("--f"))
                {
                    FirmwareLogsEnabled = true;
                }
                if (args.Contains("firmwareoutput") || args.Contains("--o"))
                {
                    FirmwareOutputLogsEnabled = true;
                }
                if (args.Contains("library") || args.Contains("--l"))
                {
                    LibraryLogsEnabled = true;
                }
                if (args.Contains("dds") || args.Contains("--d"))
                {
                    DdsLogsEnabled = true;
                }
                if (args.Contains("reg") || args.Contains("--r"))
                {
                    RegistrationLogsEnabled = true;
                }
                if (args.Contains("sparkle") || args.Contains("--s"))
                {
                    SparkleLogsEnabled = true;
                }
                if (args.Contains("error") || args.Contains("--e"))
                {
                    ErrorLogsEnabled = true;
                }
            }
            return true;
        }
        
        /// <summary>
        /// The closing note goes straight to the file with no timestamp or newline, and it is
        /// written before the flags are cleared.
        /// </summary>
        public static void CloseLogging()
        {
            InternalLogMsg("Closing log stream");
            ChangeAllLoggingTo(false);
            if (_logWriter != null)
            {
                _logWriter.Close();
            }
        }


        private static void ChangeAllLoggingTo(bool state)
        {
            LibraryLogsEnabled = state;
            ApplicationLogsEnabled = state;
            ErrorLogsEnabled = state;
            FirmwareLogsEnabled = state;
            FirmwareOutputLogsEnabled = state;
            DdsLogsEnabled = state;
            RegistrationLogsEnabled = state;
            SparkleLogsEnabled = state;
        }
        
        /// <summary>
        /// Builds "[dd-MM-yyyy HH:mm:ss] : " followed by the formatted text and a newline, then
        /// writes it to the file first and to the console second. A format error, such as a stray
        /// brace or a placeholder with no matching value, is caught and printed to the console in
        /// red rather than thrown to the caller. In that case the line reaches neither output.
        /// </summary>
        private static void LogMessage(int logType, string format, params object[] value)
        {
            try
            {
                var processedInput = string.Format(CultureInfo.InvariantCulture, format, value);
                processedInput += Environment.NewLine;
                var output = string.Format(CultureInfo.InvariantCulture, "[{0}] : {1}",
                    DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture), processedInput);
                InternalLogMsg(output);
                // The colour is set just before the write and never reset, so it carries over to
                // any later console output.
                SetConsoleColor(logType);
                Console.Write(output);
            }
            catch (Exception ex)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine(ex);
            }
        }
        
        /// <summary>
        /// Flushes after every write, so the file holds every line up to the last one even if the
        /// process ends without CloseLogging.
        /// </summary>
        private static void InternalLogMsg(string strMsg)
        {
            lock (LockLogFile)
            {
                if (_logWriter == null)
                {
                    return;
                }
                _logWriter.Write(strMsg);
                _logWriter.Flush();
            }
        }

        /// <summary>
        /// Opens, appends to and closes the firmware file on each call, creating it on first use.
        /// It does not depend on SetLoggingSettings having opened the main log.
        /// </summary>
        private static void InternalLogFwOutput(string value)
        {
            lock (LockFirmwareLogFile)
            {
                File.AppendAllText(LogFirmwareFileName, value);
            }
        }
        
        /// <summary>
        /// Ids that match no case fall to the default and print in gray.
        /// </summary>
        private static void SetConsoleColor(int colorId)
        {
            switch (colorId)
            {
                case CException:
                    Console.ForegroundColor = ConsoleColor.Red;
                    break;
                case CApplication:
                    Console.ForegroundColor = ConsoleColor.Gray;
                    break;
                case CLibrary:
                    Console.ForegroundColor = ConsoleColor.Gray;
                    break;
                case CFirmware:
                    Console.ForegroundColor = ConsoleColor.Gray;
                    break;
                case CFirmwareOutput:
                    Console.ForegroundColor = ConsoleColor.Magenta;
                    break;
                case CDds:
                    Console.ForegroundColor = ConsoleColor.DarkGreen;
                    break;
                case CRegistration:
                    Console.ForegroundColor = ConsoleColor.DarkGreen;
                    break;
                case CSparkle:
                    Console.ForegroundColor = ConsoleColor.Yellow;
                    break;
                default:
                    Console.ForegroundColor = ConsoleColor.Gray;
                    break;
            }
        }

        /// <summary>
        /// NoInlining keeps this method as its own stack frame, so frame 0 is this method and frame
        /// 4 is four calls further up. That fixed depth only names the intended caller when this
        /// method is reached through a fixed chain of calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetClassAndMethod()
        {
            var trace = new StackTrace();
            var frame = trace.GetFrame(4);
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", frame.GetMethod().DeclaringType.Name, frame.GetMethod().Name);
        }
    }
}
