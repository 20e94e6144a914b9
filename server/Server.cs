/*
 * Publishes RemoteClass over TCP as a Singleton, so every client that connects shares one hub
 * instance at URI RemoteClass. Host is also called from the tests. Main takes the port from the
 * first argument, or 8080 without one, hosts the service, prints the URL a client passes as its
 * argument, and keeps the process alive until Enter.
 */
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;

namespace Remotable
{
    public class Server
    {
        public static void Host(int port)
        {
            BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
            // Clients hand the hub delegates when they subscribe, which the default level refuses.
            provider.TypeFilterLevel = TypeFilterLevel.Full;
            Hashtable properties = new Hashtable();
            properties["port"] = port;
            ChannelServices.RegisterChannel(new TcpChannel(properties, null, provider), false);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(RemoteClass), "RemoteClass",
                WellKnownObjectMode.Singleton);
        }

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            Host(port);
            Console.WriteLine("tcp://localhost:" + port + "/RemoteClass");
            Console.ReadLine();
        }
    }
}
