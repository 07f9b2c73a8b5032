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
            // An installer whose name is no version is passed over.
            var folder = Environment.GetEnvironmentVariable("NETFORUM_BUDDY_RELEASES_FOLDER");
            File.WriteAllText(Path.Combine(folder, "NetFORUM_Buddy_Installer_beta.exe"), "");
            _host.Menu("Check For Update");
            Assert.Contains("NetFORUM Buddy 1.1.0.0 is available, you are on 1.0.0.0", _host.CloseDialog());

            var newer = Path.Combine(folder, "NetFORUM_Buddy_Installer_1.1.0.0.exe");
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

            // A release page that cannot be read is reported, not taken for the latest version.
            Directory.Move(folder, folder + ".gone");
            try
            {
                _host.Menu("Check For Update");
                Assert.Contains("Could not check for a new version: The remote server returned an error: (404) Not Found.", _host.CloseDialog());
            }
            finally
            {
                Directory.Move(folder + ".gone", folder);
            }
        }
    }
}
