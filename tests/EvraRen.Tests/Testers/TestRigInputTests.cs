using System;
using System.IO;
using System.IO.Pipes;
using System.ServiceModel;
using Automation.BDaq;
using Doli.DoPE;
using EvraRen.Domain.Testers;
using EvraRen.Domain.Testers.Properties;
using MccDaq;
using NUnit.Framework;

namespace EvraRen.Tests.Testers
{
	/// <summary>
	/// The rigs the test-rig process builds, over the DAQ and controller stand-ins: with no device
	/// they report the library's error; with a simulated one, volts become units and the EDC rig
	/// drives and supervises.
	/// </summary>
	[TestFixture]
	public class TestRigInputTests
	{
		/// <summary>
		/// With no device registered the factory builds nothing; each rig kind must come back as a
		/// fault whose localized message names the rig and the failure.
		/// </summary>
		[Test]
		public void WithNoDeviceTheFactoryReportsTheLibrarysError()
		{
			var factory = new TestRigFactoryService(() => { });

			var fault = Assert.Throws<FaultException<TestRigFault>>(() => factory.CreateAdvantechAnalogInput(new AnalogInputParameters()));
			Assert.AreEqual(TesterTypes.advantechAnalogInput + " " + TesterTypes.initFailed + " " + TesterTypes.advantechAnalogInputSuggestion, fault.Detail.LocalizedMessage);
			StringAssert.Contains("ErrorDeviceNotExist", fault.Message);

			// The MCC library's error goes to standard error, which TestRigManager logs.
			var error = new StringWriter();
			// The writer is put back in the finally block, so a failing assert doesn't leave
			// standard error captured for the tests after it.
			var standardError = Console.Error;
			Console.SetError(error);
			try
			{
				fault = Assert.Throws<FaultException<TestRigFault>>(() => factory.CreateMccAnalogInput(new AnalogInputParameters()));
			}
			finally
			{
				Console.SetError(standardError);
			}
			Assert.AreEqual(TesterTypes.mccAnalogInput + " " + TesterTypes.initFailed + " " + TesterTypes.invalidAnalogInputChannel, fault.Detail.LocalizedMessage);
			StringAssert.Contains("Invalid board number.", error.ToString());

			// The EDC failure message carries no suggestion text, unlike the two analog inputs
			// above.
			fault = Assert.Throws<FaultException<TestRigFault>>(() => factory.CreateEdcTestRig(new DoliEdcParameters(), "EvraRen"));
			Assert.AreEqual(TesterTypes.doliEdc + " " + TesterTypes.initFailed, fault.Detail.LocalizedMessage);
		}

		[Test]
		public void FactoryHostsTheRigItBuildsAtTheRigsAddress()
		{
			// Device 7 has 4 channels on the ±10 V range. It is removed in the finally block so
			// the other tests still see no device.
			SimulatedDevices.Add(7, new SimulatedDevice(4, ValueRange.V_Neg10To10));
			var factory = new TestRigFactoryService(() => { });
			try
			{
				factory.CreateAdvantechAnalogInput(new AnalogInputParameters { DeviceNumber = 7 });

				// Under Mono the host is checked as far as its pipe accepting a connection.
				using (var pipe = new NamedPipeClientStream(".", new Uri(ServiceAddresses.AdvantechAnalogInputServiceAddress).AbsolutePath.Trim('/')))
				{
					// Connect throws if no host accepts within 2 s.
					pipe.Connect(2000);
				}
			}
			finally
			{
				// The factory is disposed before the device it opened is removed.
				factory.Dispose();
				SimulatedDevices.Remove(7);
			}
		}

		[Test]
		public void AnalogInputScalesVoltsToUnitsTaresAndChecksChannels()
		{
			var card = new SimulatedDevice(4, ValueRange.V_Neg10To10);
			SimulatedDevices.Add(7, card);
			try
			{
				var pars = new AnalogInputParameters { DeviceNumber = 7 };
				pars.LoadChannel = new AnalogInputChannel { ChannelNumber = 0, MinInputValue = 0, MaxInputValue = 1000 };
				// Min above max: a falling characteristic.
				pars.PositionChannel = new AnalogInputChannel { ChannelNumber = 1, MinInputValue = 50, MaxInputValue = 0 };
				// 5 V on the ±10 V span is 75% of the way up. That gives 0 + 0.75 × 1000 = 750 for
				// load, and 50 + 0.75 × (0 − 50) = 12.5 for the falling position channel.
				card.Volts[0] = 5;
				card.Volts[1] = 5;
				using (var input = new AdvantechAnalogInput(pars))
				{
					var data = input.GetLastSensorData();
					Assert.AreEqual(750, data.ForceN.Value, 1e-9);
					Assert.AreEqual(12.5, data.PositionMm.Value, 1e-9);
					Assert.IsNull(data.ExtensionMm);

					input.TareSensor(SensorType.ForceN);
					// The tare holds 750; 6 V is 80% of the span, so 800 − 750 = 50.
					card.Volts[0] = 6;
					Assert.AreEqual(50, input.GetLastSensorData().ForceN.Value, 1e-9);
				}

				// Channel 4 is outside the card's channels 0 to 3.
				pars.LoadChannel.ChannelNumber = 4;
				var fault = Assert.Throws<FaultException<TestRigFault>>(() => new AdvantechAnalogInput(pars));
				StringAssert.EndsWith(TesterTypes.invalidAnalogInputChannel, fault.Detail.LocalizedMessage);
			}
			finally
			{
				SimulatedDevices.Remove(7);
			}
		}

		[Test]
		public void MccInputReadsSixteenBitAndWiderBoards()
		{
			// The 0.1 tolerance absorbs the quantisation of either resolution around the 750
			// expected from 5 V.
			foreach (var resolution in new[] { 16, 18 })
			{
				var board = new SimulatedBoard(8, resolution, MccDaq.Range.Bip10Volts, 0, 16, MccDaq.Range.Bip10Volts);
				board.AdVolts[0] = 5;
				SimulatedBoards.Add(3, board);
				try
				{
					var pars = new AnalogInputParameters { DeviceNumber = 3 };
					pars.LoadChannel = new AnalogInputChannel { ChannelNumber = 0, MinInputValue = 0, MaxInputValue = 1000 };
					var input = new MccAnalogInput(pars);
					Assert.AreEqual(750, input.GetLastSensorData().ForceN.Value, 0.1, resolution + " bits");
				}
				finally
				{
					SimulatedBoards.Remove(3);
				}
			}
		}

		[Test]
		public void EdcRigSwitchesTheDriveOnMovesAndSupervisesAgainstTheTare()
		{
			var edc = new SimulatedController();
			SimulatedControllers.Add(5, edc);
			try
			{
				using (var rig = new EdcTestRig(new DoliEdcParameters { DeviceId = 5 }, "EvraRen"))
				{
					Assert.IsTrue(rig.GetIsConnected());
					Assert.AreEqual("EvraRen", edc.HeadLine);
					Assert.IsTrue(edc.DriveOn);

					// Force 20 is read here and becomes the tare; the 500 limit below is then
					// checked as 480, that is 500 − 20.
					edc.RaiseData(0, 20);
					rig.TareSensor(SensorType.ForceN);
					var supervision = new TestRigChannelSupervision { Enabled = true };
					supervision.TerminationCondition.Limit = 500;
					rig.MoveContinuously(true, 5, supervision);

					Assert.IsTrue(edc.Moving);
					Assert.AreEqual(10000, edc.Destination);
					Assert.AreEqual(5, edc.Speed);
					var check = edc.Checks[DoPE.CHK_ID.CHK_2];
					Assert.AreEqual(DoPE.SENSOR.FORCE, check.Sensor);
					Assert.AreEqual(DoPE.CHK_MODE.ABOVE_TIME_PLUS_BASIC_TARE, check.Mode);
					Assert.AreEqual(480, check.Limit);
					Assert.AreEqual(DoPE.ACTION.PRA_STOP, check.Action);

					// 120 − 20 tare gives the 100 read back below.
					edc.RaiseData(1.5, 120);
					var data = rig.GetLastSensorData();
					Assert.AreEqual(100, data.ForceN);
					Assert.AreEqual(1.5, data.PositionMm);
				}
			}
			finally
			{
				SimulatedControllers.Remove(5);
			}
		}

		[Test]
		public void APresetStoredWithAZeroCycleFrequencyLoadsWithTheDefaultFrequency()
		{
			var file = Path.Combine(Path.GetTempPath(), "evraren-zero-" + Guid.NewGuid().ToString("N") + ".preset");
			try
			{
				EvraRen.Utilities.ObjectSerializer<TestRigPreset>.Serialize(file, new TestRigPreset { Name = "zero" });
				// The serializer writes the default frequency 1; that entry is rewritten to 0 to
				// make the stored preset.
				File.WriteAllText(file, File.ReadAllText(file).Replace("<Frequency>1</Frequency>", "<Frequency>0</Frequency>"));

				TestRigPreset loaded = TestRigPresetManager.Instance.LoadFromFile(file);

				Assert.IsNotNull(loaded, "the preset is not lost");
				Assert.AreEqual(1.0, loaded.CycleParameters.Frequency);
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
