/*
 * Hosts the hub in-process on port 18080 with leases shortened to one second, then subscribes
 * recording handlers through the wrapper and checks what each receives after Send. Join returns
 * the list its handler fills, and Await waits for that list and compares it sorted. All tests
 * share the fixture and its singleton hub.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Lifetime;
using System.Threading;
using Xunit;

namespace Remotable
{
    public class HubFixture
    {
        public HubFixture()
        {
            TimeSpan second = TimeSpan.FromSeconds(1);
            LifetimeServices.LeaseTime = second;
            // Each call would otherwise renew the lease to minutes.
            LifetimeServices.RenewOnCallTime = second;
            LifetimeServices.LeaseManagerPollTime = second;
            Server.Host(18080);
        }
    }

    public class HubTests : IClassFixture<HubFixture>
    {
        RemoteClass hub = (RemoteClass)Activator.GetObject(typeof(RemoteClass), "tcp://localhost:18080/RemoteClass");

        List<string> Join(bool throws)
        {
            List<string> seen = new List<string>();
            WrapperClass wrapper = new WrapperClass();
            // Callbacks run on remoting threads while Await reads the list, so both sides lock it.
            wrapper.WrapperMessageReceived += delegate(string chatMsg)
            {
                lock (seen)
                    seen.Add(chatMsg);
                if (throws)
                    throw new InvalidOperationException(chatMsg);
            };
            hub.MessageReceived += new MessageHandler(wrapper.WrapperMessageReceivedHandler);
            return seen;
        }

        static void Await(List<string> seen, params string[] expected)
        {
            // Polls at most 100 times at 50 ms, about 5 s, until enough messages arrive; the extra
            // 300 ms lets any unexpected extra message show up before the check.
            for (int i = 0; i < 100 && seen.Count < expected.Length; i++)
                Thread.Sleep(50);
            Thread.Sleep(300);
            lock (seen)
            {
                // Sorting makes arrival order irrelevant, so expected values must be passed in
                // sorted order.
                seen.Sort();
                Assert.Equal(expected, seen);
            }
        }

        [Fact]
        public void SendReachesEverySubscriber()
        {
            List<string> first = Join(false);
            List<string> second = Join(false);
            hub.Send("a");
            hub.Send("b");
            Await(first, "a", "b");
            Await(second, "a", "b");
        }

        [Fact]
        public void SubscriberThatThrowsIsDropped()
        {
            List<string> failing = Join(true);
            List<string> other = Join(false);
            hub.Send("a");
            Await(failing, "a");
            hub.Send("b");
            Await(other, "a", "b");
            // The failing handler is expected to receive nothing after throwing on "a".
            Await(failing, "a");
        }

        [Fact]
        public void HubOutlivesItsLease()
        {
            List<string> seen = Join(false);
            // Three seconds spans three of the one-second leases set by the fixture.
            Thread.Sleep(3000);
            hub.Send("a");
            Await(seen, "a");
        }
    }
}
