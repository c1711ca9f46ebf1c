// Stand-in for the fire-alarm control panel, a device that isn't here. It listens on 127.0.0.1
// (port from the command line, default 10001), serves one console at a time, and takes the events
// a real panel raises by itself as commands typed on its standard input, one a line.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Panel
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 10001;
            StandInPanel panel = new StandInPanel();
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Stand-in panel on 127.0.0.1:{0}", port);
            Console.WriteLine("Commands: alarm ZONE DETECTOR, fault ZONE DETECTOR, zone ZONE, zoneext ZONE, general FAULTCODE, message TEXT, clear, present");

            Thread commands = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    string error = panel.Command(line);
                    if (error != null)
                    {
                        Console.WriteLine(error);
                    }
                }
            });
            commands.IsBackground = true;
            commands.Start();

            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    Console.WriteLine("Console connected");
                    panel.Serve(client.GetStream());
                    Console.WriteLine("Console gone");
                }
            }
        }
    }
}
