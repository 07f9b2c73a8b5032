/*
 * Parses dotted text of up to four integers into Major, Minor, Patch and Build, and orders
 * versions by comparing these fields in turn.
 */
using System;

namespace AutoHotKey.Updater {
    public class NetForumBuddyVersion : IComparable {
        public int Major { get; }
        public int Minor { get; }
        public int Patch { get; }
        public int Build { get; }

        /// <summary>
        /// Missing trailing parts stay zero and tokens past the fourth are ignored, so "3.1"
        /// becomes 3.1.0.0. A part that is not a number makes Int32.Parse throw.
        /// </summary>
        public NetForumBuddyVersion(string str) {
            var tokens = str.Split('.');
            if (tokens.Length > 3) {
                Build = Int32.Parse(tokens[3]);
            }
            if (tokens.Length > 2) {
                Patch = Int32.Parse(tokens[2]);
            }
            if (tokens.Length > 1) {
                Minor = Int32.Parse(tokens[1]);
            }
            if (tokens.Length > 0) {
                Major = Int32.Parse(tokens[0]);
            }
        }

        public override string ToString() {
            return $@"{Major}.{Minor}.{Patch}.{Build}";
        }

        public int CompareTo(object obj) {
            var that = (NetForumBuddyVersion) obj;

            if (this.Major < that.Major) { return -1; }
            if (this.Major > that.Major) { return 1; }

            if (this.Minor < that.Minor) { return -1; }
            if (this.Minor > that.Minor) { return 1; }

            if (this.Patch < that.Patch) { return -1; }
            if (this.Patch > that.Patch) { return 1; }

            if (this.Build < that.Build) { return -1; }
            if (this.Build > that.Build) { return 1; }

            return 0;
        }
    }
}
