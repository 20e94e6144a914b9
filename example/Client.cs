/*
 * Joins the hub at the URL given as the first argument, prints each message it raises, and sends
 * every line read from standard input until input ends. Port 0 lets the system choose a free port
 * for callbacks, and messages reach Console.WriteLine through the wrapper's own event, whose
 * handler is subscribed to the hub.
 */
using System;
using System.Collections;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

namespace Remotable
{
    public class Client
    {
        static void Main(string[] args)
        {
            // A channel of its own lets the hub call back into this process, named as localhost.
            Hashtable properties = new Hashtable();
            properties["port"] = 0;
            properties["machineName"] = "localhost";
            ChannelServices.RegisterChannel(new TcpChannel(properties, null, null), false);
            RemoteClass hub = (RemoteClass)Activator.GetObject(typeof(RemoteClass), args[0]);
            WrapperClass wrapper = new WrapperClass();
            wrapper.WrapperMessageReceived += new MessageHandler(Console.WriteLine);
            hub.MessageReceived += new MessageHandler(wrapper.WrapperMessageReceivedHandler);
            string line;
            while ((line = Console.ReadLine()) != null)
                hub.Send(line);
        }
    }
}
