using System;
using System.IO;
using Xunit;

namespace AutoHotKey.Tests
{
    /// <summary>
    /// Check For Update from the menu, against the release page stand-in serving the folder named
    /// by NETFORUM_BUDDY_RELEASES_FOLDER (an installer newer than 1.0.0.0 and an older one).
    /// </summary>
    [Collection("Host")]
    public class CheckForUpdateTests
    {
        private readonly HostFixture _host;

        public CheckForUpdateTests(HostFixture host)
        {
            _host = host;
        }

        [Fact]
        public void NewerInstallerIsOfferedAndOlderOnesAreNot()
        {
            _host.Menu("Check For Update");
            Assert.Contains("NetFORUM Buddy 1.1.0.0 is available, you are on 1.0.0.0", _host.CloseDialog());

            var newer = Path.Combine(Environment.GetEnvironmentVariable("NETFORUM_BUDDY_RELEASES_FOLDER"), "NetFORUM_Buddy_Installer_1.1.0.0.exe");
            File.Move(newer, newer + ".hidden");
            try
            {
                _host.Menu("Check For Update");
                Assert.Contains("You are on the latest version of NetFORUM Buddy", _host.CloseDialog());
            }
            finally
            {
                File.Move(newer + ".hidden", newer);
            }
        }
    }
}
