using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DigitalImageCorrelation;
using EvraRen.Domain.Cameras;
using EvraRen.UI.Base.Properties;
using EvraRen.UI.Base.Services;
using EvraRen.UI.Controls;
using NUnit.Framework;
using OpenGLCanvasBase;
using Timer = System.Windows.Forms.Timer;

namespace EvraRen.Tests.UIBase
{
	[TestFixture]
	[Apartment(ApartmentState.STA)]
	public class MessageReporterTests
	{
		public class Confirmations
		{
			public bool DoNotAskAgain { get; set; }
		}

		[Test]
		public void AQuestionAnsweredWithDoNotAskAgainIsNotAskedAgain()
		{
			// The constructor is not public, so it is called through reflection, with a log file
			// in the temp folder.
			var reporter = (MessageReporter)Activator.CreateInstance(typeof(MessageReporter), BindingFlags.Instance | BindingFlags.NonPublic,
				null, new object[] { "session", Path.Combine(Path.GetTempPath(), "uibase.log") }, null);
			var confirmations = new Confirmations();
			// One answer per dialog shown, in order: No to the first and Yes to the second. A
			// third dialog would find the queue empty, and Dequeue would throw.
			var answers = new Queue<string>(new[] { UIBaseResources.messageBoxNo, UIBaseResources.messageBoxYes });
			var questions = new List<string>();
			// The dialog is modal and blocks the test's own code, so the answers come from a timer
			// that ticks inside the dialog's message loop.
			using (var user = new Timer { Interval = 100 })
			{
				// The user ticks "do not show again" and gives the next answer.
				user.Tick += (s, e) =>
				{
					CustomMessageBox box = Application.OpenForms.OfType<CustomMessageBox>().FirstOrDefault(form => form.Visible);
					if (box == null) return;
					// The check box is a private field read by reflection, so renaming _checkBox
					// breaks this test.
					var check = (CheckBox)typeof(CustomMessageBox).GetField("_checkBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
					questions.Add(check.Text);
					check.Checked = true;
					string answer = answers.Dequeue();
					AllControls(box).OfType<Button>().First(button => button.Text == answer).PerformClick();
				};
				user.Start();

				Assert.IsFalse(reporter.ShowYesNoDialogIfNecessary("Overwrite the file?", confirmations, item => item.DoNotAskAgain));
				Assert.IsFalse(confirmations.DoNotAskAgain, "a No is not remembered");
				Assert.IsTrue(reporter.ShowYesNoDialogIfNecessary("Overwrite the file?", confirmations, item => item.DoNotAskAgain));
				Assert.IsTrue(confirmations.DoNotAskAgain, "a Yes with the box ticked is remembered");
				// This call must return true without showing a dialog. The check further down
				// expects exactly two questions.
				Assert.IsTrue(reporter.ShowYesNoDialogIfNecessary("Overwrite the file?", confirmations, item => item.DoNotAskAgain));
			}
			reporter.Dispose();

			Assert.AreEqual(new[] { UIBaseResources.messageBoxDoNotShowAgain, UIBaseResources.messageBoxDoNotShowAgain }, questions,
				"asked twice, then not again");
		}

		[Test]
		public void CameraDicAndOpenGLExceptionsGetTheirFriendlyTexts()
		{
			Assert.AreEqual(UIBaseResources.cameraLibraryCriticalError, MessageReporter.IdentifyNotoriousExceptions(new MultiCameraException("no camera")));
			Assert.AreEqual(UIBaseResources.cameraLibraryCriticalError,
				MessageReporter.IdentifyNotoriousExceptions(new InvalidOperationException("grab failed", new MultiCameraException("no camera"))));
			Assert.AreEqual(UIBaseResources.computationLibraryCriticalError, MessageReporter.IdentifyNotoriousExceptions(new DicException("diverged")));
			Assert.AreEqual(UIBaseResources.computationLibraryCriticalError, MessageReporter.IdentifyNotoriousExceptions(new DicInformationException("few points")));

			var glError = new OpenGLCanvasException("no context");
			Assert.AreEqual(UIBaseResources.openGLCanvasCriticalError + Environment.NewLine + Environment.NewLine + UIBaseResources.openGLDetectedVersion +
				Environment.NewLine + glError.VersionInfo, MessageReporter.IdentifyNotoriousExceptions(glError));

			Assert.AreEqual("Something went wrong.", MessageReporter.IdentifyNotoriousExceptions(new IOException("disk full"), "Something went wrong."));
			Assert.AreEqual(string.Empty, MessageReporter.IdentifyNotoriousExceptions(new IOException("disk full")));
		}

		private static IEnumerable<Control> AllControls(Control parent)
		{
			// Walks depth first through nested controls, because the buttons need not be direct
			// children of the form.
			return parent.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(AllControls(child)));
		}
	}
}
