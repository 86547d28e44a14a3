/*
 * Drives the static DLL wrappers and the Settings helpers, with the test treating a return of 0 as
 * success. xUnit builds a new instance per test, so Init runs before every test.
 */
using System.Runtime.InteropServices;
using Xunit;

namespace NDT.Tests
{
    // Through DLL's P/Invokes into the engine stand-in. No run and no key check: their callbacks reach MainWindow.
    public class DllTests
    {
        public DllTests()
        {
            Assert.Equal(0, DLL.Init());
        }

        /// <summary>
        /// Converts the name to a null-terminated ANSI string in unmanaged memory and passes that
        /// pointer as char*.
        /// </summary>
        private static unsafe void ChooseProfile(string profile)
        {
            Assert.Equal(0, DLL.Diag_ChooseConfigProfile((char*)Marshal.StringToHGlobalAnsi(profile)));
        }

        [Fact]
        public void Init_FillsTestsAndGivesShortBuildVersion()
        {
            Assert.Equal(DLL.NAME_SUMMARY, DLL.TestsDict[DLL.FLAG_SUMMARY]);
            Assert.Equal("1.0.0", DLL.GetShortBuildVersion());
        }

        [Fact]
        public void AvailableConfigFiles_ListTheProfilesDefaultFirst()
        {
            // The expected order puts the baseline profile first.
            Assert.Equal(new[] { Config.PROFILE_BASELINE, Config.PROFILE_CUSTOM, Config.PROFILE_QUICK, Config.PROFILE_MONITOR, Config.PROFILE_CONTINUOUS },
                         Settings.getAvailableConfigFiles());
        }

        [Fact]
        public void ConfigParameters_ComeBackAsSet_ProfileOnesOnlyInTheirProfile()
        {
            ChooseProfile(Config.PROFILE_CUSTOM);
            Settings.setConfigParameter(Settings.CFG_DNS_CUSTOM_SERVER, "10.1.2.3");
            Settings.setConfigParameter(Settings.CFG_PING_NUM, 42);
            Settings.setConfigParameter(Settings.CFG_DO_REPEAT, true);
            Settings.setConfigParameter(Settings.CFG_COMPANY, "Example Co");

            // Switching to Quick and giving it other ping and repeat values checks that they do
            // not overwrite Custom's values. Company is read back here to show it is shared across
            // profiles.
            ChooseProfile(Config.PROFILE_QUICK);
            Settings.setConfigParameter(Settings.CFG_PING_NUM, 7);
            Settings.setConfigParameter(Settings.CFG_DO_REPEAT, false);
            Assert.Equal("Example Co", Settings.getConfigParameter_String(Settings.CFG_COMPANY));

            ChooseProfile(Config.PROFILE_CUSTOM);
            Assert.Equal("10.1.2.3", Settings.getConfigParameter_String(Settings.CFG_DNS_CUSTOM_SERVER));
            Assert.Equal(42, Settings.getConfigParameter_Int(Settings.CFG_PING_NUM));
            Assert.True(Settings.getConfigParameter_Bool(Settings.CFG_DO_REPEAT));
            Assert.Equal("Example Co", Settings.getConfigParameter_String(Settings.CFG_COMPANY));
        }

        [Fact]
        public void TncAccepted_AfterSetTncAccepted()
        {
            Settings.setTncAccepted();
            Assert.True(Settings.isTncAccepted());
        }
    }
}
