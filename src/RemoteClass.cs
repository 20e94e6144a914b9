/*
 * Sends a chat string to each subscriber of MessageReceived, calling every subscriber separately
 * through an asynchronous wrapper delegate on a thread-pool thread. Each wrapper call waits 100
 * ms, calls one subscriber, and removes that subscriber from the event if it throws. EndSend then
 * completes each asynchronous call.
 */
using System;
using System.Threading;

namespace Remotable
{
    public class RemoteClass : MarshalByRefObject
    {
        private MessageHandler messageDelegate;
        public event MessageHandler MessageReceived;

        public RemoteClass()
        {
            messageDelegate = new MessageHandler(Send);
        }

        public override Object InitializeLifetimeService()
        {
            // Returning null gives an infinite remoting lease, so the object is not disconnected
            // while clients hold references.
            return null;
        }

        public void Send(string chatMsg)
        {
            if (MessageReceived != null)
            {
                Delegate[] invocationList = null;
                try
                {
                    // The invocation list is a snapshot, so each subscriber is called on its own.
                    invocationList = this.MessageReceived?.GetInvocationList();
                }
                catch (MemberAccessException e)
                {
                    throw new Exception("ERROR", e);
                }

                if (invocationList != null)
                {
                    lock (this)
                    {
                        foreach (MessageHandler del in invocationList)
                        {
                            WrapperDelegate wrapperDelegate = new WrapperDelegate(BeginSend);
                            AsyncCallback callback = new AsyncCallback(EndSend);
                            // The wrapper is passed as state so EndSend can recover it and call
                            // EndInvoke.
                            wrapperDelegate.BeginInvoke(chatMsg, del, callback, wrapperDelegate);
                        }
                    }
                }
            }
        }

        delegate void WrapperDelegate(string chatMsg, MessageHandler messageDelegate);
        void BeginSend(string chatMsg, MessageHandler messageDelegate)
        {
            try
            {
                Thread.Sleep(100);
                if (messageDelegate != null)
                    messageDelegate(chatMsg);
            }
            catch (Exception)
            {
                // A subscriber whose call throws is unsubscribed, so later Send calls skip it.
                this.MessageReceived -= messageDelegate;
            }
        }

        static void EndSend(IAsyncResult result)
        {
            WrapperDelegate wrapperDelegate = (WrapperDelegate)result.AsyncState;
            wrapperDelegate.EndInvoke(result);
        }
    }
}
