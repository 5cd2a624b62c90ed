using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Testers;
using EvraRen.Domain.Testers.Properties;
using EvraRen.LicenseManager;
using EvraRen.Utilities;
using NUnit.Framework;

namespace EvraRen.Tests.Testers
{
	/// <summary>
	/// TestRigManager as 003 makes it, with the rig-process exe beside the program (here the tests)
	/// and no licence. The process it starts is seen in /proc by its command line.
	/// </summary>
	[TestFixture]
	public class TestRigManagerTests
	{
		private static string Exe;

		[OneTimeSetUp]
		public void CreateRegistrationManager()
		{
			RegistrationManager.CreateInstance(new Version(1, 0));
			// As 011's Program finds it beside the program.
			Exe = Path.Combine(TestContext.CurrentContext.TestDirectory, new AppFilePaths(RegistrationManager.Instance.CurrentMapper).Testers32bProcessExeName);
		}

		[OneTimeTearDown]
		public void DisposeRegistrationManager()
		{
			RegistrationManager.DisposeInstance();
		}

		[Test]
		public void WithARigChosenItStartsTheProcessFallsBackToNullTestRigReportsAndEndsTheProcess()
		{
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
				Assert.Ignore("The rig process makes a form: run the tests with xvfb-run -a.");
			var errors = new DeferredErrorLogger();
			TestRigManager manager = null;

			var started = WatchRigProcesses(() => manager = new TestRigManager(Exe, new TestRigParameters { ActiveTestRig = TestRigType.MccAnalogInput }, new TensoampChannelConfigs(), errors));

			Assert.IsNotEmpty(started, "no rig process was started");
			Assert.IsInstanceOf<NullTestRig>(manager.TestRig);
			// The message of a failure after the process said "init": the factory call.
			CollectionAssert.AreEqual(new[] { Strings.testRigInitFailed }, errors.GetErrors());
			manager.Dispose();
			// The kill is sent, not waited for: on a loaded machine the process may take a while to go.
			var until = DateTime.UtcNow.AddSeconds(60);
			while (started.Any(IsRunning) && DateTime.UtcNow < until)
				Thread.Sleep(50);
			Assert.IsFalse(started.Any(IsRunning), "the rig process still runs");
		}

		[Test]
		public void WithNoRigChosenItStartsNothingAndGivesNullTestRig()
		{
			var errors = new DeferredErrorLogger();
			TestRigManager manager = null;

			var started = WatchRigProcesses(() => manager = new TestRigManager(Exe, new TestRigParameters(), new TensoampChannelConfigs(), errors));

			Assert.IsEmpty(started);
			Assert.IsInstanceOf<NullTestRig>(manager.TestRig);
			Assert.IsFalse(manager.TestRig.GetIsConnected());
			Assert.IsEmpty(errors.GetErrors());
			manager.Dispose();
		}

		/// <summary>Runs the action and returns the ids of the rig processes that ran meanwhile.</summary>
		private static List<int> WatchRigProcesses(Action action)
		{
			var seen = new HashSet<int>();
			var done = false;
			var watcher = new Thread(() =>
			{
				while (!Volatile.Read(ref done))
				{
					foreach (var pid in RigProcesses())
						seen.Add(pid);
					Thread.Sleep(20);
				}
			});
			watcher.Start();
			try
			{
				action();
			}
			finally
			{
				Volatile.Write(ref done, true);
				watcher.Join();
			}
			return seen.ToList();
		}

		private static IEnumerable<int> RigProcesses()
		{
			foreach (var dir in Directory.GetDirectories("/proc"))
			{
				int pid;
				if (!int.TryParse(Path.GetFileName(dir), out pid))
					continue;
				string cmdline;
				try
				{
					cmdline = File.ReadAllText(Path.Combine(dir, "cmdline"));
				}
				catch (IOException)
				{
					continue;
				}
				catch (UnauthorizedAccessException)
				{
					continue;
				}
				if (cmdline.Contains(Exe))
					yield return pid;
			}
		}

		private static bool IsRunning(int pid)
		{
			try
			{
				// A process that ended but is not yet reaped shows state Z.
				var stat = File.ReadAllText("/proc/" + pid + "/stat");
				return stat.Substring(stat.LastIndexOf(')') + 2, 1) != "Z";
			}
			catch (IOException)
			{
				return false;
			}
		}
	}
}
