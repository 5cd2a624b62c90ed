using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.Testers;
using EvraRen.LicenseManager;
using EvraRen.UI.Controls.Properties;
using EvraRen.UI.Dialogs;
using NUnit.Framework;

namespace EvraRen.Tests.UI
{
	/// <summary>
	/// The test rig panel's Presets and Channels dialogs, built as the panel builds them (no test
	/// rig connects under Mono, so the panel's group stays hidden in the program): the presets of
	/// a folder of the test's own. They need a display (xvfb-run).
	/// </summary>
	[TestFixture, Apartment(System.Threading.ApartmentState.STA)]
	public class TestRigDialogsTests
	{
		private string _folder;

		[SetUp]
		public void Start()
		{
			// Without an X display the forms cannot be shown, so the test is skipped rather than
			// failed.
			if (Environment.GetEnvironmentVariable("DISPLAY") == null)
				Assert.Ignore("The dialogs need a display (xvfb-run).");
			// AppFilePaths reads its mapper from this instance; Stop disposes it so each test
			// starts afresh.
			RegistrationManager.CreateInstance(new Version(1, 0));
			// A folder unique to each test, so no presets carry over between runs.
			_folder = Path.Combine(Path.GetTempPath(), "evraren-rig-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(_folder);
		}

		[TearDown]
		public void Stop()
		{
			RegistrationManager.DisposeInstance();
			Directory.Delete(_folder, true);
		}

		private static T Field<T>(object owner, string name)
		{
			// Reads a private instance field by name; renaming the field makes GetField return
			// null and the test fail.
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		/// <summary>Answers the next message box with Yes, as the user does.</summary>
		private static Timer AnswerYes()
		{
			// The message box runs its own modal loop, so Close does not return until it is
			// answered; this timer keeps ticking in that loop every 50 ms until the box shows.
			var timer = new Timer { Interval = 50 };
			timer.Tick += (s, e) =>
			{
				Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.GetType().Name == "MessageBoxForm" && form.Visible);
				if (box == null) return;
				timer.Stop();
				// The ampersand marks the access key and is not part of the shown text.
				Field<Button[]>(box, "buttons").First(button => button != null && button.Text.Replace("&", "") == "Yes").PerformClick();
			};
			timer.Start();
			return timer;
		}

		[Test]
		public void PresetsRefuseToCloseWithAnEmptyNameAndSaveTheRenamedPreset()
		{
			var paths = new AppFilePaths(RegistrationManager.Instance.CurrentMapper);
			TestRigPresetManager presets = TestRigPresetManager.Instance;
			presets.Initialize(_folder, paths.PresetsFileExtension, "Default");

			using (var dialog = new TestRigPresetsDialog(presets, paths))
			{
				dialog.Show();
				TextBox name = Field<Control>(dialog, "_testRigSettingsPanel").GetType().GetProperty("PresetName").GetValue(Field<Control>(dialog, "_testRigSettingsPanel")) as TextBox;
				name.Text = "";
				// With an empty name the close is cancelled, so the dialog stays visible.
				dialog.Close();
				Assert.IsTrue(dialog.Visible, "an empty name keeps the dialog open");
				StringAssert.Contains(string.Format(UiControlsStrings.nameChangedErrorStr, ""),
					Field<ErrorProvider>(Field<Control>(dialog, "_testRigSettingsPanel"), "_errorProvider").GetError(name));

				name.Text = "made rig";
				// The timer is disposed after Close returns, whether or not it found a box.
				using (AnswerYes())
					dialog.Close();
				Assert.IsFalse(dialog.Visible);
			}

			Assert.AreEqual("made rig", presets.ActivePreset.Name);
			Assert.IsTrue(File.Exists(Path.Combine(_folder, "made rig." + new AppFilePaths(RegistrationManager.Instance.CurrentMapper).PresetsFileExtension)),
				string.Join(", ", Directory.GetFiles(_folder)));
		}

		[Test]
		public void TheChannelsDialogGivesTheChannelsAsEdited()
		{
			var configs = new TensoampChannelConfigs();
			using (var dialog = new TensoampSettingsDialog(configs))
			{
				dialog.Show();
				Control panel = Field<Control>(dialog, "_tensoampSettingsPanel");
				// 2.5 V in the field comes back as 2500 mV.
				Field<NumericUpDown>(panel, "_dac1V").Value = 2.5m;
				dialog.Close();

				TensoampChannelConfigs edited = dialog.GetChannelConfigurations();
				Assert.AreEqual(2500, edited.Dac1mV);
				Assert.AreEqual(configs.Dac2mV, edited.Dac2mV);
				Assert.AreEqual(configs.Channel1, edited.Channel1);
			}
		}
	}
}
