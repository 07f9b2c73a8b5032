// The SSMS stand-in's start: SsmsHost.exe [server] [database] [user] [password].
using System;
using System.Windows.Forms;

namespace SsmsHost
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            string Argument(int index, string fallback) => args.Length > index ? args[index] : fallback;

            Application.EnableVisualStyles();
            Application.Run(new HostForm(Argument(0, "127.0.0.1,14330"), Argument(1, "netforum"), Argument(2, "sa"), Argument(3, "stand-in")));
        }
    }
}
