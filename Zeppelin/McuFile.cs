/*
 * Finds a version string in a raw byte image. It tries four fixed addresses in order and returns
 * the first readable string, or "Unknown" if none is found. Each address is searched over a window
 * of nearby offsets, and each offset is tested as an 8-byte field of digits, dots and spaces.
 */
using System;
using System.Collections.Generic;

namespace Zeppelin
{
	public class McuFile
	{
		public static McuFile Create(List<byte> fileBytes)
		{
			return new McuFile
			{
				FileBytes = fileBytes,
			};
		}

		public List<byte> FileBytes { get; set; }
		public Int32 SearchRadius { get { return 13; } }
		/// <summary>
		/// A file too short for a probed window throws from the indexer before "Unknown" is
		/// reached. This happens only if no earlier address matched.
		/// </summary>
		public String Version
		{
			get
			{
				string version = SearchForVersion(111104);

				if (version != String.Empty)
				{
					return version;
				}

				version = SearchForVersion(113390);

				if (version != String.Empty)
				{
					return version;
				}

				version = SearchForVersion(114086);

				if (version != String.Empty)
				{
					return version;
				}

				version = SearchForVersion(153054);

				if (version != String.Empty)
				{
					return version;
				}

				return "Unknown";
			}
		}

		/// <summary>
		/// Offsets run from -13 up to 12, because the upper bound is exclusive, giving 26
		/// candidates. For address 111104 the starts are 111091 through 111116, and the lowest
		/// valid start wins.
		/// </summary>
		public String SearchForVersion(Int32 address)
		{
			for (int offset = -SearchRadius; offset < SearchRadius; offset++)
			{
				String searchReturnString = GetVersionString(address + offset);

				if (searchReturnString != String.Empty)
				{
					return searchReturnString;
				}
			}

			return String.Empty;
		}

		public String GetVersionString(Int32 address)
		{
			String returnString = String.Empty;
			// Reads exactly 8 bytes, each a digit 0x30-0x39, '.' or space, for example "1.23 456".
			// Any other byte rejects the window. Needs address >= 0 and address + 8 <=
			// FileBytes.Count, or the indexer throws.
			for (int charOffset = 0; charOffset < 8; charOffset++)
			{
				byte charByte = FileBytes[address + charOffset];
				if (charByte >= 0x30 && charByte < 0x3A)
				{
					int charValue = (charByte - 0x30);
					returnString = returnString + charValue.ToString("0");
				}
				else if (charByte == 0x2e)
				{
					returnString = returnString + ".";
				}
				else if (charByte == 0x20)
				{
					returnString = returnString + " ";
				}
				else
				{
					return String.Empty;
				}
			}
			return returnString;
		}
	}
}
