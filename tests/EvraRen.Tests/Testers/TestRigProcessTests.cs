using System;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EvraRen.Domain.Testers;
using EvraRen.Utilities;
using NUnit.Framework;

namespace EvraRen.Tests.Testers
{
	/// <summary>
	/// Domain.Testers32bProcess: started as TestRigManager starts it, its factory service, its end on
	/// Shutdown. Mono's named-pipe WCF host listens but cannot take a call, so "listens" is checked
	/// as the pipe accepting a connection; and its listener stays after the host closes, so the
	/// process test runs first. The process makes a (hidden) form: it needs a display.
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
			TesRigForm form = null;
			var created = new ManualResetEventSlim();
			// As Program.Main: the hidden form, then the message loop.
			var loop = new Thread(() =>
			{
				form = new TesRigForm();
				created.Set();
				Application.Run();
			});
			loop.SetApartmentState(ApartmentState.STA);
			loop.Start();
			Assert.IsTrue(created.Wait(10000));
			Assert.IsTrue(PipeAccepts(FactoryPipe));

			// The service object the host would dispatch the main process's Shutdown call to.
			var factory = (ITestRigFactory)typeof(TesRigForm).GetField("_factoryService", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
			factory.Shutdown();

			Assert.IsTrue(loop.Join(10000), "the message loop did not end");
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
