/*
 * Settable data form of a configuration. NetForumConfiguration's constructor takes it in and its
 * ToData returns it; it holds no logic of its own.
 */
using System;
using System.Collections.Generic;

namespace NetForumBuddy.NetForum
{
    public class NetForumConfigurationData
    {
        public int Version { get; set; }

        public DateTime CaptureDate { get; set; }
        
        public string Server { get; set; }
        
        public string DatabaseName { get; set; }
        
        public bool SupportsTableCodeColumn { get; set; }

        public List<NetForumTable> Tables { get; set; }
    }
}
