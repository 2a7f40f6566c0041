/*
 * Checks how Option reads command-line switches. A silent switch also sets Install, and
 * install-type switches leave Silent off. An uninstall switch sets only Uninstall, no switch sets
 * nothing, and giving the same switch twice throws ArgumentException.
 */
using System;
using Examples.Bootstrapper;
using Xunit;

namespace RecoveryUtility.Tests
{
    public class OptionTests
    {
        /// <summary>
        /// The four cases use a slash, a dash, a backslash and no prefix, in mixed letter case, so
        /// every one of these forms is expected to count as the silent switch.
        /// </summary>
        [Theory]
        [InlineData("/Silent")]
        [InlineData("-quiet")]
        [InlineData("\\q")]
        [InlineData("s")]
        public void SilentSwitchesImplyInstall(string silentSwitch)
        {
            var option = new Option(new[] { silentSwitch });

            Assert.True(option.Silent);
            Assert.True(option.Install);
            Assert.False(option.Uninstall);
        }

        [Theory]
        [InlineData("/install")]
        [InlineData("-Package")]
        [InlineData("update")]
        [InlineData("/auto")]
        public void InstallSwitchesAreNotSilent(string installSwitch)
        {
            var option = new Option(new[] { installSwitch });

            Assert.True(option.Install);
            Assert.False(option.Silent);
        }

        [Fact]
        public void UninstallAndNoSwitch()
        {
            var uninstall = new Option(new[] { "/uninstall" });
            var none = new Option(new string[0]);

            Assert.True(uninstall.Uninstall);
            Assert.False(uninstall.Install);
            Assert.False(none.Install || none.Uninstall || none.Silent);
        }

        [Fact]
        public void SameSwitchTwiceFails()
        {
            // The two switches differ only in prefix and letter case, so Option is expected to
            // treat them as one switch given twice.
            Assert.Throws<ArgumentException>(() => new Option(new[] { "/silent", "-SILENT" }));
        }
    }
}
