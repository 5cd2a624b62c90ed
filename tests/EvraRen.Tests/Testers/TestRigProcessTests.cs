using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using EvraRen.Domain.Testers;
using EvraRen.Tests.UIBase;
using EvraRen.Utilities;
using NUnit.Framework;

namespace EvraRen.Tests.Testers
{
	/// <summary>
	/// Domain.Testers32bProcess: started as TestRigManager starts it, its factory service, its end on
	/// Shutdown. Mono's named-pipe WCF host listens but cannot take a call, so "listens" is checked
	/// as the pipe accepting a connection. The process makes a (hidden) form: it needs a display.
	/// </summary>
	[TestFixture]
	public class TestRigProcessTests
	{
		private static readonly string FactoryPipe = new Uri(ServiceAddresses.TestRigFactoryServiceAddress).AbsolutePath.Trim('/');

		[Test, Order(1)]
		public void StartedAsTestRigManagerDoesItSaysInitAndListensOnTheFactoryAddress()
		{
			RequireDisplay();
			var exe = Path.Combine(TestContext.CurrentContext.TestDirectory, "Domain.Testers32bProcess.exe");

			var process = new ProcessCreatorWithAcknowledgement(ServiceAddresses.ServiceInitializationConfirmationToken).TryCreate(exe);

			Assert.IsNotNull(process, "no init line within 10 s");
			try
			{
				Assert.IsTrue(PipeAccepts(FactoryPipe));
			}
			finally
			{
				process.Kill();
				process.WaitForExit(10000);
				process.Dispose();
			}
		}

		[Test, Order(2)]
		public void ShutdownEndsTheMessageLoop()
		{
			RequireDisplay();
			// In a process of its own, as the rig process runs: Mono's Application.Exit quits the loop
			// of the process's first WinForms thread, which in the tests' process is any earlier test's.
			string host = MadeAssembly.Compile("TestRigLoopHost.exe", true, new[] { LoopHost }, "Domain.Testers32bProcess.exe", "EvraRen.Domain.TesterTypes");
			var start = new ProcessStartInfo("mono", "\"" + host + "\"") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
			using (Process process = Process.Start(start))
			{
				try
				{
					Assert.IsTrue(Writes(process, ServiceAddresses.ServiceInitializationConfirmationToken), "no init line");
					Assert.IsTrue(PipeAccepts(FactoryPipe));

					process.StandardInput.WriteLine();
					Assert.IsTrue(Writes(process, "loop ended"), "the message loop did not end");
				}
				finally
				{
					if (!process.HasExited)
						process.Kill();
				}
			}
		}

		// As Program.Main: the hidden form, then the message loop. A line on standard input calls the
		// service object the host would dispatch the main process's Shutdown call to.
		private const string LoopHost = @"
using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EvraRen.Domain.Testers;

static class LoopHost
{
	static void Main()
	{
		var form = new TesRigForm();
		var factory = (ITestRigFactory)typeof(TesRigForm).GetField(""_factoryService"", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		new Thread(() => { Console.ReadLine(); factory.Shutdown(); }) { IsBackground = true }.Start();
		Application.Run();
		Console.WriteLine(""loop ended"");
	}
}";

		/// <summary>Whether the process writes the line within a minute (Mono's WCF writes lines of its own).</summary>
		private static bool Writes(Process process, string line)
		{
			var until = DateTime.UtcNow.AddMinutes(1);
			while (true)
			{
				var read = process.StandardOutput.ReadLineAsync();
				var left = until - DateTime.UtcNow;
				if (left <= TimeSpan.Zero || !read.Wait(left) || read.Result == null)
					return false;
				if (read.Result == line)
					return true;
			}
		}

		private static bool PipeAccepts(string pipeName)
		{
			try
			{
				using (var pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut))
				{
					pipe.Connect(2000);
					return pipe.IsConnected;
				}
			}
			catch (Exception ex) when (ex is IOException || ex is TimeoutException)
			{
				return false;
			}
		}

		private static void RequireDisplay()
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix && string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
				Assert.Ignore("WinForms under Mono needs a display: run the tests with xvfb-run -a.");
		}
	}
}
