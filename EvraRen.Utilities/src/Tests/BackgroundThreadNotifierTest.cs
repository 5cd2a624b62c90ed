namespace EvraRen.Utilities.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using NUnit.Framework;

    /// <summary>
    /// Test methods on <see cref="BackgroundThreadQueuingNotifier{T}"/>
    /// </summary>
    [TestFixture]
    public class BackgroundThreadNotifierTest
    {
        /// <summary>
        /// The number of the last event notification
        /// </summary>
        private int _lastNumber = -1;

        /// <summary>
        /// A event notification has occured?
        /// </summary>
        private bool _eventNotified;

        /// <summary>
        /// This method will be called whenever a new event has been notified
        /// </summary>
        private void Notifier_BackgroundNotice(object sender, NotifierTestEventArgs e)
        {
            // Each event must be seen exactly once before the loop clears the flag, so a second
            // delivery of the same item fails here.
            Assert.False(this._eventNotified);
            // The queue is expected to raise the event with a null sender rather than itself.
            Assert.AreEqual(null, sender);
            // Events must arrive in order: the handler expects exactly the number the loop has
            // just queued.
            Assert.AreEqual(this._lastNumber, e.Number);
            this._eventNotified = true;
        }

        /// <summary>
        /// Sends some events and checks if they arrive through the queueing class
        /// </summary>
        [Test]
        [Ignore("For some reason, the test does not finish in VS2012 nunit plugin. And for some reason, the test does not finish in VS2013 nunit plugin. I think this reasons are same.")]
        public void TestEventLoop()
        {
            // One worker is used, so delivery order follows enqueue order and the ordering check
            // on the number holds.
            using (var q = new BackgroundThreadQueuingNotifier<NotifierTestEventArgs>("0", 1, null))
            {
                // Subscribe before anything is queued, or early events could be processed with no
                // handler attached.
                q.BackgroundNotice += this.Notifier_BackgroundNotice;

                // ensure nothing was notified yet
                Assert.True(q.Count == 0);

                // send some events
                for (var i = 0; i < 10; i++)
                {
                    // set the last notified number
                    this._lastNumber = i;

                    // notify safe data, it should exist in the queue
                    Assert.True(q.NotifyNonBlocking(new NotifierTestEventArgs(i)));

                    // wait until we process the last enqueued number
                    while (q.Count > 0)
                    {
                        // The test polls the queue count rather than a signal, so it waits until
                        // the worker has taken the item.
                        Thread.Sleep(10);
                    }

                    // Reset the flag only after the queue drains, so the next event starts from
                    // "not yet notified".
                    this._eventNotified = false;
                }
            }
        }
    }

    /// <summary>
    /// Data that represents the event arguments
    /// </summary>
    public class NotifierTestEventArgs : EventArgs
    {
        /// <summary>
        /// Create a new instance of the <see cref="NotifierTestEventArgs"/> class.
        /// </summary>
        /// <param name="number">The number notified</param>
        public NotifierTestEventArgs(int number)
        {
            this.Number = number;
        }

        /// <summary>
        /// Gets the number notified
        /// </summary>
        public int Number { get; private set; }
    }

    /// <summary>
    /// Raises events periodically from a set of timers
    /// </summary>
    public class EventSource : IDisposable
    {
        /// <summary>
        /// The timers that raise the events
        /// </summary>
        private readonly IReadOnlyList<Timer> _timers;

        /// <summary>
        /// Create a new instance of the <see cref="EventSource"/> class.
        /// </summary>
        /// <param name="count">The number of timers</param>
        /// <param name="milliseconds">The period of each timer</param>
        public EventSource(int count, int milliseconds)
        {
            // A count of zero gives an empty array: no timers start and Dispose has nothing to
            // stop.
            var timers = new Timer[count];
            for (var i = 0; i < timers.Length; i++)
            {
                // A due time of 0 fires each timer at once, and then every period, on thread-pool
                // threads, so handlers may run concurrently.
                timers[i] = new Timer(this.OnNewEvent, null, 0, milliseconds);
            }

            this._timers = timers;
        }

        /// <summary>
        /// Raised whenever a timer elapses
        /// </summary>
        public event EventHandler NewEvent;

        /// <summary>
        /// Stops all timers
        /// </summary>
        public void Dispose()
        {
            foreach (var timer in this._timers)
            {
                timer.Dispose();
            }
        }

        /// <summary>
        /// Raises the <see cref="NewEvent"/> event
        /// </summary>
        private void OnNewEvent(object state)
        {
            // Copy the delegate first so that an unsubscribe on another thread between the null
            // check and the call cannot cause a null reference.
            var handler = this.NewEvent;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
