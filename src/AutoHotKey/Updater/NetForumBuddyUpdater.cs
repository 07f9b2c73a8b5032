/*
 * Checks a release listing page for installer links and compares the highest version found with
 * this assembly's version. FindVersions downloads the page, pulls the version text out of each
 * matching anchor and sorts the result ascending. The public methods take the last entry, and
 * build download or browser URLs from the same file-name pattern.
 */
using Microsoft.VisualStudio.Shell;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Process = System.Diagnostics.Process;

namespace AutoHotKey.Updater {
    public static class NetForumBuddyUpdater {
        private static readonly string ReleasesUrl = Environment.GetEnvironmentVariable("NETFORUM_BUDDY_RELEASES_URL") ?? "https://netforum-buddy.example/releases/";
        private const string ReleaseFileNamePrefix = "NetFORUM_Buddy_Installer_";
        private const string ReleaseFileNameSuffix = ".exe";
        /// <summary>
        /// Group 1 captures the text between the installer prefix and ".exe" in each link's href.
        /// </summary>
        private static readonly Regex ReleasesRegex = new Regex("<a href=\"\\/releases\\/NetFORUM_Buddy_Installer_(.*?).exe\">.*?<\\/a>", RegexOptions.IgnoreCase);

        public static bool TryFindNewVersion(out Version version) {
            version = null;
            // A release page that cannot be read throws to the caller rather than counting as no
            // update.
            var latestVersion = FindLatestVersion();
            if (latestVersion == null) {
                return false;
            }
            var currentVersion = typeof(NetForumBuddyUpdater).Assembly.GetName().Version;

            // System.Version treats a missing build or revision as lower than zero, so a release
            // named 2.0.1 is not newer than assembly version 2.0.1.0.
            var newVersionExists = latestVersion > currentVersion;
            if (newVersionExists) {
                version = latestVersion;
                return true;
            }
            return false;
        }

        public static Version FindLatestVersion() {
            // The list is sorted ascending, so this is the highest version, or null when the page
            // lists none.
            return FindVersions().LastOrDefault();
        }

        public static void OpenVersionInBrowser(Version version) {
            Process.Start(BuildVersionUrl(version));
        }

        public static string DownloadVersion(Version version, string folderPath) {
            var path = Path.Combine(folderPath, BuildVersionFileName(version));
            using (var webClient = new WebClient()) {
                webClient.DownloadFile(BuildVersionUrl(version), path);
            }
            return path;
        }

        private static string BuildVersionUrl(Version version) {
            return ReleasesUrl + BuildVersionFileName(version);
        }

        private static string BuildVersionFileName(Version version) {
            // Version.ToString repeats the parsed components, so 1.4.2 gives
            // "NetFORUM_Buddy_Installer_1.4.2.exe", the same name the regex matched.
            return $@"{ReleaseFileNamePrefix}{version}{ReleaseFileNameSuffix}";
        }

        private static List<Version> FindVersions() {
            var versions = new List<Version>();

            var req = HttpWebRequest.Create(ReleasesUrl);
            using (var response = (HttpWebResponse) req.GetResponse()) {

                using (var reader = new StreamReader(response.GetResponseStream())) {
                    var html = reader.ReadToEnd();

                    foreach (Match match in ReleasesRegex.Matches(html)) {
                        // A captured text that is not a valid version is skipped.
                        if (match.Success && Version.TryParse(match.Groups[1].Value, out var version)) {
                            versions.Add(version);
                        }
                    };
                }
            }

            // Version.TryParse has already dropped captures such as "beta", so every entry is
            // comparable here.
            versions.Sort();
            return versions;
        }
    }
}
