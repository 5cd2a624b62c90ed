using System;
using System.IO;
using System.Linq;
using EvraRen.LicenseManager;
using EvraRen.Utilities;
using NUnit.Framework;

namespace EvraRen.Tests.Licensing
{
	/// <summary>
	/// The licence jobs on this machine, which has no licence: no dongle (the HASP stand-in
	/// refuses), no OEM USB key and no licence file. Like the program, the fixture makes one
	/// RegistrationManager.
	/// </summary>
	[TestFixture]
	public class RegistrationManagerTests
	{
		/// <summary>
		/// One instance serves the whole fixture, as in the program; it is disposed after the last
		/// test.
		/// </summary>
		[OneTimeSetUp]
		public void CreateRegistrationManager()
		{
			RegistrationManager.CreateInstance(LicenseTests.ProgramVersion);
		}

		[OneTimeTearDown]
		public void DisposeRegistrationManager()
		{
			RegistrationManager.DisposeInstance();
		}

		[Test]
		public void NoLicenseIsFoundAndEveryFeatureIsDenied()
		{
			var manager = RegistrationManager.Instance;
			Assert.AreEqual("EvraRen", manager.CurrentMapper.ProductName, "the mapper of Licensing.EvraRen.dll");

			// With no dongle, no USB key and no file, nothing applies.
			manager.LoadApplicableLicense();

			Assert.IsNull(manager.CurrentLicense);
			LicenseTests.AssertEveryFeatureDenied(manager.CurrentMapper);
		}

		[Test]
		public void ImportingAFileThatIsNotALicenseIsRefusedWithTheReason()
		{
			var path = Path.GetTempFileName();
			try
			{
				File.WriteAllText(path, "This is not a license.");

				// A refused import leaves no licence loaded and every feature still denied.
				var ex = Assert.Throws<InvalidDataException>(() => RegistrationManager.Instance.ImportLicenseFile(path));

				StringAssert.Contains("is not a valid license file", ex.Message);
				Assert.IsNull(RegistrationManager.Instance.CurrentLicense);
				LicenseTests.AssertEveryFeatureDenied(RegistrationManager.Instance.CurrentMapper);
			}
			finally
			{
				File.Delete(path);
			}
		}
	}

	/// <summary>
	/// The licence request, the mapper and the licence rules; a licence is built in memory.
	/// </summary>
	[TestFixture]
	public class LicenseTests
	{
		internal static readonly Version ProgramVersion = new Version(1, 0);

		[Test]
		public void LicenseRequestIsBuiltFromCustomerAndThisComputerAndSerialized()
		{
			var customer = new CustomerInfo
			{
				CustomerName = "Jane Doe", CompanyName = "Lab & Co", PhoneCode = "+1", PhoneNumber = "555 0100",
				Email = "jane@lab.example", Notes = "two cameras"
			};
			Assert.IsTrue(customer.IsValid());
			var hardware = new ComputerHardwareInfo();
			var request = new LicenseRequest(LicenseDesignation.Complete_for_project, customer, hardware, ProgramVersion, 42u);

			// XML serialization escapes the ampersand in the company name.
			StringAssert.Contains("Lab &amp; Co", ObjectSerializer<LicenseRequest>.Serialize(request));
			var path = Path.GetTempFileName();
			try
			{
				ObjectSerializer<LicenseRequest>.Serialize(path, request, false);
				var read = ObjectSerializer<LicenseRequest>.DeserializeFromFile(path, false);

				Assert.AreEqual(LicenseDesignation.Complete_for_project, read.LicenseDesignation);
				Assert.AreEqual("jane@lab.example", read.CustomerInfo.Email);
				Assert.AreEqual(ProgramVersion, read.AppVersion);
				Assert.AreEqual(42u, read.ProjectId);
				// Compared with Equals: hardware read back must equal the hardware written.
				Assert.AreEqual(hardware, read.HardwareInfo);
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Test]
		public void CustomerInfoRefusesMissingOrMalformedFields()
		{
			// A blank name, a null company, a phone number with letters and an email without a
			// domain dot are each refused.
			var customer = new CustomerInfo { CustomerName = " ", CompanyName = null, PhoneNumber = "call me", Email = "jane@lab" };

			Assert.IsFalse(customer.IsCustomerNameValid());
			Assert.IsFalse(customer.IsCompanyNameValid());
			Assert.IsFalse(customer.IsPhoneNumberValid());
			Assert.IsFalse(customer.IsEmailValid());
			Assert.IsFalse(customer.IsValid());
		}

		[Test]
		public void MapperDeniesEveryFeatureBeforeInitialize()
		{
			var mapper = new Mapper();
			AssertEveryFeatureDenied(mapper);

			// A full licence with no modules allows the main features, and the int limit is
			// unbounded (int.MaxValue).
			mapper.Initialize(AppLicenseType.Full, ModuleLicenseType.None);

			Assert.IsTrue(mapper.GetFeatureBool(LicensedBoolFeature.MainForm_NewProject));
			Assert.IsTrue(mapper.GetFeatureBool(LicensedBoolFeature.MainForm_RunTest));
			Assert.AreEqual(int.MaxValue, mapper.GetFeatureInt(LicensedIntFeature.SceneForm_PointProbeMaxCount));
		}

		[Test]
		public void MapperAnswersFromLicenseTypeAndModules()
		{
			var mapper = new Mapper();

			mapper.Initialize(AppLicenseType.RT, ModuleLicenseType.Enter | ModuleLicenseType.FullField);
			Assert.IsTrue(mapper.GetFeatureBool(LicensedBoolFeature.MainForm_RecomputeTest), "the Enter module adds Enter");
			Assert.IsTrue(mapper.GetFeatureBool(LicensedBoolFeature.SceneForm_AreaSelection));
			Assert.IsFalse(mapper.GetFeatureBool(LicensedBoolFeature.MainForm_Vibrography), "module not licensed");
			Assert.AreEqual(0, mapper.GetFeatureInt(LicensedIntFeature.SceneForm_RigidPlaneProbeMaxCount));

			// A Viewer licence ignores its modules, so the same modules that enabled features
			// under RT enable none here.
			mapper.Initialize(AppLicenseType.Viewer, ModuleLicenseType.FullField | ModuleLicenseType.Enter);
			Assert.IsTrue(mapper.GetFeatureBool(LicensedBoolFeature.SceneForm_CoordSystemAndProbesPanel));
			Assert.IsFalse(mapper.GetFeatureBool(LicensedBoolFeature.MainForm_NewProject));
			Assert.IsFalse(mapper.GetFeatureBool(LicensedBoolFeature.MainForm_RecomputeTest), "Viewer takes no modules");
			Assert.IsFalse(mapper.GetFeatureBool(LicensedBoolFeature.SceneForm_AreaSelection), "Viewer takes no modules");
			Assert.IsFalse(mapper.GetFeatureBool(LicensedBoolFeature.BetaFeature));
		}

		[Test]
		public void LicenseIsValidOnlyForItsVersionBeforeExpiryWithTheClockNotSetBack()
		{
			// Licence 1.0.7 is valid for program 1.0, so the build number is ignored; 1.1 and 2.0
			// are not accepted.
			var permanent = new LicenseInfo { AppVersion = new Version(1, 0, 7), ExpirationDate = DateTime.MaxValue };
			Assert.IsTrue(permanent.IsLicenseValid(ProgramVersion));
			Assert.IsFalse(permanent.IsLicenseValid(new Version(1, 1)));
			Assert.IsFalse(permanent.IsLicenseValid(new Version(2, 0)));

			var expired = new LicenseInfo { AppVersion = ProgramVersion, ExpirationDate = DateTime.UtcNow.AddMinutes(-1) };
			Assert.IsFalse(expired.IsLicenseValid(ProgramVersion));
			// An expired licence reports 0 remaining days, never a negative count.
			Assert.AreEqual(0, expired.RemainingDays);

			// 9 days 23 h 59 min reads as 10 remaining days.
			var limited = new LicenseInfo { AppVersion = ProgramVersion, ExpirationDate = DateTime.UtcNow.AddDays(10).AddMinutes(-1) };
			Assert.IsTrue(limited.IsLicenseValid(ProgramVersion));
			Assert.AreEqual(10, limited.RemainingDays);

			// A last opening later than now means the clock was set back.
			limited.LastOpenDateTime = DateTime.UtcNow.AddDays(1);
			Assert.IsFalse(limited.IsLicenseValid(ProgramVersion), "clock set back");

			// If the tamperproof time cannot be read, even a licence that never expires is
			// refused.
			permanent.SetTamperproofTimeProvider(new UnreadableClock());
			Assert.IsFalse(permanent.IsLicenseValid(ProgramVersion), "tamperproof clock unreadable");
		}

		[Test]
		public void LicenseIsValidOnlyOnTheHardwareItIsBoundTo()
		{
			var thisComputer = new ComputerHardwareInfo();
			var otherComputer = new ComputerHardwareInfo();
			otherComputer.MotherboardInfo.SerialNumber = "OTHER-0001";

			var computerBound = new LicenseInfo { BoundHWType = LicenseBoundHardwareType.ComputerHWBound, HardwareInfo = thisComputer };
			// Two ComputerHardwareInfo read on the same machine compare equal.
			Assert.IsTrue(computerBound.IsHardwareValid(new ComputerHardwareInfo(), null, null));
			Assert.IsFalse(computerBound.IsHardwareValid(otherComputer, null, null));
			// Only the bound kind of hardware counts: a matching id of another kind does not
			// validate.
			Assert.IsFalse(computerBound.IsHardwareValid(null, "12345", "USB1"));

			var haspBound = new LicenseInfo { BoundHWType = LicenseBoundHardwareType.SentinelHaspBound, HaspId = "12345" };
			Assert.IsTrue(haspBound.IsHardwareValid(null, "12345", null));
			Assert.IsFalse(haspBound.IsHardwareValid(null, "12346", null));
			Assert.IsFalse(haspBound.IsHardwareValid(thisComputer, null, "12345"));

			var usbBound = new LicenseInfo { BoundHWType = LicenseBoundHardwareType.UsbKeyBound, UsbKeyId = "USB1" };
			Assert.IsTrue(usbBound.IsHardwareValid(null, null, "USB1"));
			Assert.IsFalse(usbBound.IsHardwareValid(thisComputer, "USB1", null));
		}

		[Test]
		public void BinaryDataThatIsNotALicenseIsRefused()
		{
			int? daysToExpire;
			// Null, empty, short and malformed data must all give no licence and no expiry count.
			foreach (var data in new[] { null, new byte[0], new byte[] { 0, 1, 2 }, new byte[] { 2, 30, 0, 1, 2, 3 }, new byte[] { 9 } })
			{
				Assert.IsNull(LicenseInfo.ImportFromBinaryData(data, out daysToExpire));
				Assert.IsNull(daysToExpire);
			}
		}

		internal static void AssertEveryFeatureDenied(ILicenseMapper mapper)
		{
			AssertEveryFeatureDenied(mapper.GetFeatureBool, mapper.GetFeatureInt);
		}

		/// <summary>
		/// Overload for a LicenseMapper, used by the mapper tests.
		/// </summary>
		private static void AssertEveryFeatureDenied(LicenseMapper mapper)
		{
			AssertEveryFeatureDenied(mapper.GetFeatureBool, mapper.GetFeatureInt);
		}

		/// <summary>
		/// Denied means false for every bool feature and 0 for every int feature. Allowed ones are
		/// listed by name when the assert fails.
		/// </summary>
		private static void AssertEveryFeatureDenied(Func<LicensedBoolFeature, bool> getBool, Func<LicensedIntFeature, int> getInt)
		{
			var allowed = Enum.GetValues(typeof(LicensedBoolFeature)).Cast<LicensedBoolFeature>().Where(getBool)
			                  .Select(f => f.ToString())
			                  .Concat(Enum.GetValues(typeof(LicensedIntFeature)).Cast<LicensedIntFeature>().Where(f => getInt(f) != 0)
			                              .Select(f => f.ToString()));
			CollectionAssert.IsEmpty(allowed);
		}

		/// <summary>
		/// An empty subclass, so the tests see LicenseMapper's own rules.
		/// </summary>
		private sealed class Mapper : LicenseMapper
		{
		}

		/// <summary>
		/// A tamperproof clock that always fails to give a time.
		/// </summary>
		private sealed class UnreadableClock : ITamperproofTimeProvider
		{
			public DateTime? GetTamperproofTime()
			{
				return null;
			}
		}
	}
}
