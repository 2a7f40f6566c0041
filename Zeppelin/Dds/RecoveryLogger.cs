using System;
using Rallerix.SupportDLL;

namespace Zeppelin.Dds
{
    /// <summary>
    /// Logger for recovery tool. Writes logs to a local file.
    /// </summary>
    public class RecoveryLogger : CdsClientBase
    {
        public override string TableName
        {
            get
            {
                return "recovery_pc";
            }
        }

        public override object CreateRowObject()
        {
            return new RecoveryLogger_CdsRow();
        }

        /// <summary>
        /// A basic log.
        /// </summary>
        /// <param name="message">Message to send.</param>
        /// <param name="firmwareVersion">Firmware version, if any.</param>
        public static void Log(string message, string firmwareVersion = "")
        {
            var logger = new RecoveryLogger();
            // This cast holds only while CreateRowObject returns a RecoveryLogger_CdsRow.
            var row = (RecoveryLogger_CdsRow)logger.CreateRowObject();
            row.message = message;
            // Every row written by Log counts as a failed recovery, whatever the message says.
            row.recovery_success = false;
            row.firmware_version = logger.TrimEndCr(firmwareVersion);
            logger.RecoveryLoggerSerializeToFile(row);

        }

        /// <summary>
        /// A log telling whether recovery was successful.
        /// </summary>
        /// <param name="message">Message to send</param>
        /// <param name="firmwareVersion">Firmware version of the headphones was recovered with.</param>
        public static void LogRecovery(string message = "", string firmwareVersion = "")
        {
            var logger = new RecoveryLogger();
            var row = (RecoveryLogger_CdsRow)logger.CreateRowObject();
            row.message = message;
            // Rows from LogRecovery always count as successful, even with an empty message.
            row.recovery_success = true;
            row.firmware_version = logger.TrimEndCr(firmwareVersion);
            logger.RecoveryLoggerSerializeToFile(row);
        }

        /// <summary>
        /// Fills out common details for our recovery log. 
        /// </summary>
        /// <param name="row">The CDS table row.</param>
        public void RecoveryLoggerSerializeToFile(RecoveryLogger_CdsRow row)
        {
            DateTime now = DateTime.UtcNow;
            // The time is UTC, not local. Month, day, hour, minute and second are padded to two
            // digits, and the hour runs 0 to 23. So 7 minutes past 9 in the evening gives
            // "21:07:..", while the year is written as it is.
            row.recovery_time = String.Format("{0}-{1}-{2} {3}:{4}:{5}", now.Year, now.Month.ToString("00"), now.Day.ToString("00"), now.Hour.ToString("00"), now.Minute.ToString("00"), now.Second.ToString("00"));
            row.clientGUID = CdsClientManager.ClientGuid.ToString();

            // Serialise to file
            SerializeToFile(row);
        }
    }

    public class RecoveryLogger_CdsRow
    {
        public string clientGUID;
        public string recovery_time;
        public string message;
        public string firmware_version;
        public bool recovery_success;
    }
}
