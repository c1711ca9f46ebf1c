using System;
using System.Windows;
using VirtualPanelLib;

namespace VirtualPanelExample
{
    /// <summary>
    /// Opens the virtual console on the panel at the host and port of the command line
    /// (defaults: 127.0.0.1 and 10001, the stand-in panel's port).
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            string host = args.Length > 0 ? args[0] : "127.0.0.1";
            int port = args.Length > 1 ? int.Parse(args[1]) : 10001;

            Application application = new Application();
            application.Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri("/VirtualPanelLib;component/ButtonStyles.xaml", UriKind.Relative)
            });
            // Startup runs with WPF's dispatcher context current: Protocol raises PacketArrived
            // through it, and VirtualPanel's inactivity worker finishes on this thread.
            application.Startup += (sender, e) =>
            {
                Protocol.Connect(host, port);
                new VirtualPanel().Show();
            };
            application.Run();
        }
    }
}
