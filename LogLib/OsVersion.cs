/*
 * Works out a display name for the running Windows version once, when the single shared instance
 * is created, and exposes it along with two flags: one for XP and one for Windows 8 or later.
 * GetOsInfo sets the flags as a side effect while building the name, so both are filled in by the
 * time the constructor has assigned Name.
 */
using System;
using System.Globalization;

namespace LogLib
{
    public sealed class OsVersion
    {
        /// <summary>
        /// Created eagerly along with the type, so every caller of Instance sees the same values,
        /// computed once.
        /// </summary>
        private static readonly OsVersion _instance = new OsVersion();

        private OsVersion()
        {
            Name = GetOsInfo();
        }

        public static OsVersion Instance
        {
            get { return _instance; }
        }
        /// <summary>
        /// True only for NT 5.x with a minor version above 0; false on every other system.
        /// </summary>
        public bool IsXp { get; private set; }
        public bool AboveWin8 { get; private set; }
        public string Name { get; private set; }

        /// <summary>
        /// Returns "Windows " plus a version word and any service pack, for example "Windows 7
        /// Service Pack 1" for NT 6.1 with that service pack. Any platform other than Win32Windows
        /// or Win32NT yields an empty string with no prefix.
        /// </summary>
        private string GetOsInfo()
        {
            var osInfo = Environment.OSVersion;
            var osInfoVersion = osInfo.Version;
            var versionNumber = "";
            if (osInfo.Platform == PlatformID.Win32Windows)
            {
                switch (osInfoVersion.Minor)
                {
                    case 0:
                        versionNumber = "95";
                        break;
                    case 10:
                        switch (osInfoVersion.Revision.ToString(CultureInfo.InvariantCulture))
                        {
                            case "2222A":
                                versionNumber = "98SE";
                                break;
                            default:
                                versionNumber = "98";
                                break;
                        }
                        break;
                    case 90:
                        versionNumber = "Me";
                        break;
                }
            }
            else if (osInfo.Platform == PlatformID.Win32NT)
            {
                switch (osInfoVersion.Major)
                {
                    case 3:
                        versionNumber = "NT 3.51";
                        break;
                    case 4:
                        versionNumber = "NT 4.0";
                        break;
                    case 5:
                        if (osInfoVersion.Minor == 0)
                        {
                            versionNumber = "2000";
                        }
                        else
                        {
                            versionNumber = "XP";
                            IsXp = true;
                        }
                        break;
                    case 6:
                        switch (osInfoVersion.Minor)
                        {
                            case 0:
                                versionNumber = "Vista";
                                break;
                            case 1:
                                versionNumber = "7";
                                break;
                            case 2:
                                versionNumber = "8";
                                AboveWin8 = true;
                                break;
                            case 3:
                                versionNumber = "8.1";
                                AboveWin8 = true;
                                break;
                            default:
                                // Minor versions above 3 under major 6 are named by number, so NT
                                // 6.4 becomes "Windows 6.4".
                                if (osInfoVersion.Minor > 3)
                                {
                                    versionNumber = osInfoVersion.ToString(2);
                                    AboveWin8 = true;
                                }
                                break;
                        }
                        break;
                    // Any major number other than 3 through 6 is shown as the bare number and
                    // counted as Windows 8 or later, so major 10 gives "Windows 10".
                    default:
                        versionNumber = osInfoVersion.Major.ToString();
                        AboveWin8 = true;
                        break;
                }
            }
            if (!string.IsNullOrEmpty(versionNumber))
            {
                versionNumber = "Windows " + versionNumber;
                if (!string.IsNullOrEmpty(osInfo.ServicePack))
                {
                    versionNumber += " " + osInfo.ServicePack;
                }
            }
            return versionNumber;
        }
    }
}
