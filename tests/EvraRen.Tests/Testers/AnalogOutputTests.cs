using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Automation.BDaq;
using EvraRen.Domain.Testers;
using EvraRen.Domain.Testers.Properties;
using EvraRen.Tests.HwDevices;
using EvraRen.Utilities.InputOutputHelper;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using MccDaq;
using NUnit.Framework;

namespace EvraRen.Tests.Testers
{
	/// <summary>
	/// The analog outputs as 024's AnalogOutputService makes and drives them: over the DAQ stand-ins
	/// (no board, or a simulated one) and the DigiGauge over a pseudo-terminal pair, with the test as
	/// the gauge.
	/// </summary>
	[TestFixture]
	public class AnalogOutputTests
	{
		[Test]
		public void WithNoBoardEachOutputReportsItsLibrarysErrorOnce()
		{
			var ex = Assert.Throws<DaqException>(() => new AdvantechAnalogOutput(40));
			Assert.AreEqual(Automation.BDaq.ErrorCode.ErrorDeviceNotExist, ex.ErrorCode);

			var error = new StringWriter();
			var standardError = Console.Error;
			Console.SetError(error);
			try
			{
				Assert.Throws<MccException>(() => new MccAnalogOutput(40));
			}
			finally
			{
				Console.SetError(standardError);
			}
			Assert.AreEqual("MCC board error: Invalid board number." + Environment.NewLine, error.ToString());
		}

		[Test]
		public void ValuesFromZeroToOneBecomeVoltsInTheChannelsRange()
		{
			var card = new SimulatedDevice(2, ValueRange.V_Neg10To10);
			SimulatedDevices.Add(41, card);
			var board = new SimulatedBoard(0, 16, MccDaq.Range.Bip10Volts, 2, 16, MccDaq.Range.Uni10Volts);
			SimulatedBoards.Add(41, board);
			try
			{
				using (var advantech = new AdvantechAnalogOutput(41))
				{
					advantech.SendValue(1, 0.25, 0);
					Assert.AreEqual(-5.0, card.Volts[1], 1e-9);
					Assert.Throws<ArgumentException>(() => advantech.SendValue(2, 0.5, 0));
				}

				using (var mcc = new MccAnalogOutput(41))
				{
					mcc.SendValue(1, 0.75, 0);
					Assert.AreEqual(7.5, board.DaVolts[1], 10.0 / 65535);
					Assert.Throws<MccException>(() => mcc.SendValue(2, 0.5, 0));
				}
			}
			finally
			{
				SimulatedDevices.Remove(41);
				SimulatedBoards.Remove(41);
			}
		}

		[Test]
		public void DigiGaugeReportsEachDeviceErrorOnceAndDoesNotThrow()
		{
			using (var pair = new PtyPair())
			using (var gauge = pair.OpenPeer(5000))
			using (var log = new LoggerCapture(typeof(DigiGaugeOutput)))
			{
				// The gauge answers the ID request ('i') the output sends on opening.
				// On a thread of its own, reading before the output's 1 s wait for the answer begins.
				var identified = Task.Factory.StartNew(() =>
				{
					Assert.AreEqual("i", gauge.ReadLine());
					gauge.Write("IDigiGauge\n");
				}, TaskCreationOptions.LongRunning);
				var output = new DigiGaugeOutput(new ComDataParameters { PortName = pair.DevicePortName });
				identified.Wait();

				// Each sample: 's', the channel from 1, the time (8 bytes), the value (2), '\n'; the
				// gauge acknowledges it with an error flag: buffer full twice, then a wrong command.
				foreach (var flag in new byte[] { 4, 4, 8 })
				{
					output.SendValue(0, 0.5, 1000);
					var sample = Enumerable.Range(0, 13).Select(i => (byte)gauge.ReadByte()).ToArray();
					CollectionAssert.AreEqual(new byte[] { (byte)'s', 1, 0, 0, 0, 0, 0, 0, 3, 0xE8, 0x7F, 0xFF, (byte)'\n' }, sample);
					gauge.Write(new byte[] { (byte)'C', (byte)'s', 0, flag, (byte)'\n' }, 0, 5);
				}

				var expected = new[] { "PacketID [0x73] - 0x0004 - " + TesterTypes.DigiGaugeBufferFull, "PacketID [0x73] - 0x0008 - " + TesterTypes.DigiGaugeIncorrectCmd };
				Assert.IsTrue(SpinWait.SpinUntil(() => log.Messages.Length == 2, 5000), string.Join("\n", log.Messages));
				Thread.Sleep(100);
				CollectionAssert.AreEqual(expected, log.Messages);
				output.Dispose();
			}
		}

		/// <summary>Collects what one class logs.</summary>
		private sealed class LoggerCapture : IDisposable
		{
			private readonly Logger _logger;
			private readonly MemoryAppender _appender = new MemoryAppender();

			public LoggerCapture(Type type)
			{
				_logger = (Logger)LogManager.GetLogger(type).Logger;
				_logger.Hierarchy.Configured = true;
				_logger.AddAppender(_appender);
			}

			public string[] Messages
			{
				get { return _appender.GetEvents().Select(e => e.RenderedMessage).ToArray(); }
			}

			public void Dispose()
			{
				_logger.RemoveAppender(_appender);
			}
		}
	}
}
