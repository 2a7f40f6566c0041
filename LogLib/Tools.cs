/*
 * Helpers used around the library: turning hex text into bytes, guessing whether hex text holds
 * UTF-8 or Windows-1252, probing whether a file is held open, and cutting text between two marker
 * characters. It also passes web response bodies to the DDS log. The properties at the end turn a
 * feature on when a named key exists in the application's appSettings.
 */
using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

namespace LogLib
{
    public static class Tools
    {
        #region Methods

        /// <summary>
        /// Spaces and dashes are removed before pairing, so "0A-FF 10" becomes "0AFF10" and then
        /// the bytes 0x0A, 0xFF and 0x10. Empty input logs an error and returns an empty array. An
        /// odd count of remaining characters throws, and a pair that is not hex makes
        /// Convert.ToByte throw.
        /// </summary>
        public static byte[] StringToByteArray(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                Logger.LogErrorMessage("Tools::StringToByteArray:: String is null or empty");
                return new byte[0];
            }
            value = value.Replace(" ", "").Replace("-", "");
            if (value.Length % 2 == 1)
            {
                throw new InvalidCastException("Odd string length when even string length is required.");
            }
            var numberChars = value.Length;
            var bytes = new byte[numberChars / 2];
            for (var i = 0; i < numberChars; i += 2)
            {
                bytes[i / 2] = Convert.ToByte(value.Substring(i, 2), 16);
            }
            return bytes;
        }

        /// <summary>
        /// Defines whether the input string is UTF8 or Windows-1252. Returns appropriate Encoding.
        /// </summary>
        /// <param name="value">Input string</param>
        /// <returns>Encoding (UTF8 or Windows-1252)</returns>
        public static Encoding GetEncodingUsed(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                Logger.LogApplicationMessage("Tools::GetEncodingUsed:: value is NULL - Returning UTF8");
                return Encoding.UTF8;
            }

            // Reads the hex text two characters per byte, checking the high digit of each byte
            // and, for C and F leads, the low digit too. For example, in "C3A9" the byte C3 starts
            // a two-byte character and A9, with high digit A, completes it, so the result is
            // UTF-8. "E9" alone starts a three-byte character that never completes, so the result
            // is Windows-1252. Only uppercase hex letters are matched, so lowercase text yields
            // Windows-1252 as soon as a byte is 0x80 or above.
            var chars = value.ToCharArray();
            //count of expected bytes in multi-byte UTF-8 characters
            var expectedBytes = 0;
            //hex chars at string[i], string[i+1] are turned into a byte, currently checking byte UTF-8 validity 
            for (int i = 0, len = value.Length; i < len; i+=2)
            {
                if (expectedBytes > 0)
                {
                    //verifying proper UTF-8 char construction. carrying on along expected bytes
                    if (chars[i] == '8' || chars[i] == '9' || chars[i] == 'A' || chars[i] == 'B')
                    {
                        expectedBytes--;
                        continue;
                    }
                    else
                    {
                        return Encoding.GetEncoding("Windows-1252");
                    }
                }
                // High digits 0 to 7 are single-byte ASCII and need no check. The branches below
                // accept only the lead bytes C2 to DF, E0 to EF and F0 to F4; anything else, such
                // as a stray continuation byte 80 to BF, means Windows-1252.
                if (chars[i] < 0x30 || chars[i] > 0x37)
                {
                    //verifying proper UTF-8 char construction
                    if (chars[i] == 'C' && chars[i + 1] != '0' && chars[i + 1] != '1' || chars[i] == 'D')
                    {
                        //2 byte UTF-8 char
                        expectedBytes = 1;
                    }
                    else if (chars[i] == 'E')
                    {
                        //3 byte UTF-8 char
                        expectedBytes = 2;
                    }
                    else if (chars[i] == 'F' && chars[i + 1] >= '0' && chars[i + 1] <= '4')
                    {
                        //4 byte UTF-8 char
                        expectedBytes = 3;
                    }
                    else
                    {
                        return Encoding.GetEncoding("Windows-1252");
                    }
                }
            }
            //a multi-byte UTF-8 char cut short at the end is not UTF-8 either
            return expectedBytes > 0 ? Encoding.GetEncoding("Windows-1252") : Encoding.UTF8;
        }

        /// <summary>
        /// Opening the file for reading and writing fails with an I/O error when another process
        /// holds it, which counts as open. A missing file or denied access returns false, while any
        /// other failure to open returns true.
        /// </summary>
        public static bool IsFileOpen(string filePath)
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    return false;
                }
                using (var fs = new FileStream(filePath, FileMode.Open)) { }
            }
            catch (UnauthorizedAccessException)
            {
                //read-only or no write rights: not held by another process
                return false;
            }
            catch
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the first occurrence of each character. For "a[bc]d" with '[' and ']', start is 1
        /// and end is 4, so Substring(2, 2) returns "bc". If the end character first appears at or
        /// before the start character, the length goes negative; the exception is then caught and
        /// logged, and the result is empty.
        /// </summary>
        public static string GetSubstring(string initialValue, char startCharacter, char endCharacter)
        {
            if (string.IsNullOrEmpty(initialValue))
            {
                return "";
            }
            if (!initialValue.Contains(startCharacter.ToString(CultureInfo.InvariantCulture)))
            {
                return "";
            }
            if (!initialValue.Contains(endCharacter.ToString(CultureInfo.InvariantCulture)))
            {
                return "";
            }
            string retString;
            try
            {

                retString = initialValue.Substring(initialValue.IndexOf(startCharacter) + 1,
                    initialValue.IndexOf(endCharacter) - initialValue.IndexOf(startCharacter) - 1);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                retString = "";
                Logger.LogErrorMessage("Tools::GetSubstring:: Exception occured on string {0} : ex - {1}", initialValue, ex);
            }
            return retString;
        }

        public static void ReadResponse(WebResponse response)
        {
            if (response == null)
            {
                return;
            }
            using (var data = response.GetResponseStream())
            using (var reader = new StreamReader(data, Encoding.UTF8))
            {
                var output = reader.ReadToEnd();
                // Braces are doubled because LogMessage runs the text through string.Format.
                // Without this, a JSON body such as {"id":1} would fail to format and be printed
                // as an error instead.
                Logger.LogDdsMessage(output.Replace("{", "{{").Replace("}", "}}"));
            }
        }

        public static void ReadResponse(Stream input)
        {
            if (input == null)
            {
                return;
            }
            // Rewinds so the whole body is read even if the caller has just written it. This needs
            // a seekable stream, and disposing the reader also closes the stream.
            input.Position = 0;
            using (var reader = new StreamReader(input, Encoding.UTF8))
            {
                var output = reader.ReadToEnd();
                Logger.LogDdsMessage(output.Replace("{", "{{").Replace("}", "}}"));
            }
        }
        #endregion
        
        /// <summary>
        ///     Gets whether the AlwaysShowAddDevice configuration key is present.
        /// </summary>
        public static bool AlwaysShowAddDevice
        {
            // Only the key's presence counts: any value, even "false", turns the feature on.
            get { return ConfigurationManager.AppSettings["AlwaysShowAddDevice"] != null; }
        }

        /// <summary>
        ///     Gets whether the DevSettings configuration key is present.
        /// </summary>
        public static bool DevSettings
        {
            get { return ConfigurationManager.AppSettings["DevSettings"] != null; }
        }
        public static bool DisableLedPulseTimer
        {
            get { return ConfigurationManager.AppSettings["DisableLEDPulseTimer"] != null; }
        }
        public static bool EscToCarousel
        {
            get { return ConfigurationManager.AppSettings["EscToCarousel"] != null; }
        }
        /// <summary>
        ///     Gets whether the ShowFactoryName configuration key is present.
        /// </summary>
        public static bool ShowFactoryName
        {
            get { return ConfigurationManager.AppSettings["ShowFactoryName"] != null; }
        }

        public static bool ShowMcuVersion
        {
            get { return ConfigurationManager.AppSettings["MCUFirmwareVersion"] != null; }
        }
    }
}
