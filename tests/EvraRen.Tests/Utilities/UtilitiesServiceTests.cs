/*
 * Tests for several utility services: a high-resolution timer's ticking, stopping and
 * finalization, one-time change notification through the settings locator, an XML serializer round
 * trip, a VTK save-and-parse round trip, and a count-limited TrimExcess on lists. The tests run
 * independently, but the settings test registers its settings object with the process-wide
 * SettingsLocator.Instance, and the serializer and VTK tests write files in NUnit's work
 * directory.
 */
namespace EvraRen.Tests.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using EvraRen.Utilities;
    using EvraRen.Utilities.DomainTools;
    using NUnit.Framework;

    /// <summary>
    /// Services of EvraRen.Utilities that other parts rest on.
    /// </summary>
    [TestFixture]
    public class UtilitiesServiceTests
    {
        [Test]
        public void HighResolutionTimerTicksPeriodicallyUntilStopped()
        {
            // The counter is raised with Interlocked and read with Volatile, so a tick raised on a
            // thread other than the test thread is neither lost nor read stale.
            var ticks = 0;
            using (var timer = new HighResolutionTimer())
            {
                timer.Tick += (s, e) => Interlocked.Increment(ref ticks);
                timer.Start(10);
                Thread.Sleep(300);
                timer.Stop();
                var ticksAtStop = Volatile.Read(ref ticks);
                Thread.Sleep(60);

                // At a 10 ms period, 300 ms gives about 30 ticks; the range 5 to 40 allows for
                // scheduling jitter.
                Assert.That(ticksAtStop, Is.InRange(5, 40));
                // The 60 ms wait covers six periods, so a tick arriving late after Stop would show
                // up here.
                Assert.AreEqual(ticksAtStop, Volatile.Read(ref ticks), "The timer ticked after Stop.");
            }
        }

        [Test]
        public void FinalizingARunningHighResolutionTimerStopsIt()
        {
            var ticks = 0;
            var timer = new HighResolutionTimer();
            try
            {
                timer.Tick += (s, e) => Interlocked.Increment(ref ticks);
                timer.Start(5);
                Thread.Sleep(50);

                // The finalizer is called directly, so the timer stays reachable while the ticks
                // are counted.
                typeof(HighResolutionTimer).GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(timer, null);
                var ticksAfterFinalizing = Volatile.Read(ref ticks);
                // 100 ms is twenty 5 ms periods, so a timer left running would certainly add
                // ticks.
                Thread.Sleep(100);

                Assert.AreEqual(ticksAfterFinalizing, Volatile.Read(ref ticks), "The finalized timer still ticked.");
            }
            finally
            {
                // Stop still runs if an assertion failed, and SuppressFinalize keeps the garbage
                // collector from running the finalizer a second time.
                timer.Stop();
                GC.SuppressFinalize(timer);
            }
        }

        [Test]
        public void SettingsLocatorNotifiesAChangeOnceWhenCommitted()
        {
            var settings = new CountingSettings();
            SettingsLocator.Instance.RegisterSettings(settings);
            Assert.AreSame(settings, SettingsLocator.Instance.GetSettings<CountingSettings>());

            settings.Value = 5;
            // Committing twice with one edit checks that the second commit finds no difference:
            // Value changed from 0 to 5 once, so exactly one notification is expected.
            SettingsLocator.Instance.CommitChangesInSettings<CountingSettings>();
            SettingsLocator.Instance.CommitChangesInSettings<CountingSettings>();

            Assert.AreEqual(1, settings.ChangesNotified);
        }

        [Test]
        public void ObjectSerializerRoundTripsADataContract()
        {
            var path = Path.Combine(TestContext.CurrentContext.WorkDirectory, "ObjectSerializerRoundTrip.xml");
            var range = new RangeD(1.5, 4.25);

            // The file is flushed at once so DeserializeFromFile reads the complete contents.
            ObjectSerializer<RangeD>.Serialize(path, range, immediatelyFlush: true);
            var loaded = ObjectSerializer<RangeD>.DeserializeFromFile(path);

            Assert.AreNotSame(range, loaded);
            // A new instance that still compares equal shows that RangeD equality compares the two
            // bounds.
            Assert.AreEqual(range, loaded);
        }

        [Test]
        public void VtkParserReadsBackWhatItSaved()
        {
            var path = Path.Combine(TestContext.CurrentContext.WorkDirectory, "VtkRoundTrip.vtk");
            var points = new List<VtkPoint>
            {
                new VtkPoint { X = 0, Y = 0, Z = 0 }, new VtkPoint { X = 1.5f, Y = 0, Z = 0.25f },
                new VtkPoint { X = 0, Y = 2, Z = -1 }, new VtkPoint { X = 1, Y = 1, Z = 3 }
            };
            // The six indices make two triangles, (0,1,2) and (1,3,2), that share the edge between
            // points 1 and 2.
            var model = new VtkModel(points, "Round trip", new List<int> { 0, 1, 2, 1, 3, 2 });

            new VtkParser().Save(path, model);
            var loaded = new VtkParser().Parse(path);

            Assert.AreEqual("Round trip", loaded.Title);
            CollectionAssert.AreEqual(points, loaded.Points);
            CollectionAssert.AreEqual(model.Triangles, loaded.Triangles);
            // The model was built without values, so after parsing Values should stay null rather
            // than become an empty list.
            Assert.IsNull(loaded.Values);
        }

        [Test]
        public void TrimExcessKeepsAListShorterThanTheCount()
        {
            var items = new List<MemoryStream> { new MemoryStream(), new MemoryStream() };
            // A list with fewer items than the limit is left unchanged; a smaller limit cuts the
            // list down to that count.
            items.TrimExcess(3);
            Assert.AreEqual(2, items.Count);
            items.TrimExcess(1);
            Assert.AreEqual(1, items.Count);
        }

        /// <summary>
        /// Clone copies only Value, so the counter starts at zero on each snapshot.
        /// CompareAndNotifyChanges casts its argument, and it adds one for each call whose Value
        /// differs.
        /// </summary>
        private sealed class CountingSettings : IStorableSettings
        {
            public int Value;
            public int ChangesNotified;

            public IStorableSettings Clone()
            {
                return new CountingSettings { Value = Value };
            }

            public void CompareAndNotifyChanges(object other)
            {
                if (((CountingSettings)other).Value != Value)
                    ChangesNotified++;
            }
        }
    }
}
