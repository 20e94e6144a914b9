/*
 * Passes a chat message received through its handler on to its own WrapperMessageReceived
 * subscribers, and declares the MessageHandler delegate type that both classes use.
 */
using System;
using System.Runtime.InteropServices;

namespace Remotable
{
    public class WrapperClass : MarshalByRefObject
    {
        public event MessageHandler WrapperMessageReceived;
        public void WrapperMessageReceivedHandler(string chatMsg)
        {
            if (WrapperMessageReceived != null)
            {
                // The local copy avoids calling null if the last handler unsubscribes after the
                // check.
                MessageHandler tmpEvent = WrapperMessageReceived;
                if (tmpEvent != null)
                    tmpEvent(chatMsg);
            }
        }

        public override Object InitializeLifetimeService()
        {
            return null;
        }
    }

    [Serializable]
    [ComVisible(true)]
    public delegate void MessageHandler(string chatMsg);
}
