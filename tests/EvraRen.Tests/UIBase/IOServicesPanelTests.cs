using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AeroWizard;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.IO;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Services.IO;
using EvraRen.Utilities.InputOutputHelper;
using EvraRen.Tests.PresenterBase;
using EvraRen.UI.Base.Panels;
using EvraRen.UI.Base.Wizards;
using NUnit.Framework;
using Timer = System.Windows.Forms.Timer;

namespace EvraRen.Tests.UIBase
{
	/// <summary>
	/// The IO services panel in a window, over the application's services: its buttons open the
	/// service wizard, start, stop and delete; a timer plays the user in the wizard and the boxes.
	/// </summary>
	[TestFixture]
	[Apartment(ApartmentState.STA)]
	public class IOServicesPanelTests
	{
		[Test]
		public void TheWizardAddsAndEditsATcpDigitalOutputWhichThePanelListsStartsStopsAndDeletes()
		{
			int[] ports = FreePorts(2);
			int firstPort = ports[0], secondPort = ports[1];
			using (var environment = new UiEnvironment())
			using (var window = new Form { ClientSize = new Size(360, 320) })
			{
				var panel = new IOServicesPanel { Dock = DockStyle.Fill, Link = new InlineLink(),
					Id = new WindowId(typeof(ICommonApplicationMainView), WindowId.NoSceneGroupId, 0, SceneGroupConfigType.Null, WindowId.NoSceneGroupId) };
				window.Controls.Add(panel);
				window.Show();
				PresenterLocator locator = environment.CreateLocator(panel);
				locator.SetRequiredView(panel);
				panel.Reinitialize(locator);
				locator.SetRequiredView(null);
				locator.InitializePresentersIfNotInitialized();
				var list = Field<ListBox>(panel, "_serviceListBox");
				Assert.AreEqual(0, list.Items.Count);

				// Add: a digital output over TCP, listening on 127.0.0.1.
				var user = new Queue<Func<bool>>();
				user.Enqueue(() => OnWizard(wizard => Field<RadioButton>(wizard, "_digitalOutputBtn").Checked = true));
				user.Enqueue(() => OnWizard(wizard => Field<RadioButton>(wizard, "_tcpBtn").Checked = true));
				user.Enqueue(() => OnWizard(wizard => Parameters(wizard).PortNumber = firstPort));
				Play(user, Field<Button>(panel, "_addService"));

				var service = (IService)list.Items.Cast<object>().Single();
				Assert.IsInstanceOf<DigitalOutputServiceParameters>(service.ServiceParameters);
				Assert.AreEqual("127.0.0.1", ((InternetProtocolParameters)((DigitalOutputServiceParameters)service.ServiceParameters).ConnectionParameters).ServerAddress);
				Assert.IsTrue(service.IsRunning, "added services start");
				Assert.IsTrue(Listens(firstPort));

				// Stop and start with the panel's button.
				list.SelectedIndex = 0;
				var startStop = Field<Button>(panel, "_startStopService");
				startStop.PerformClick();
				Assert.IsFalse(service.IsRunning);
				Assert.IsFalse(Listens(firstPort));
				startStop.PerformClick();
				Assert.IsTrue(service.IsRunning);

				// Edit: the wizard opens on the parameters; the service restarts on the new port.
				user.Enqueue(() => OnWizard(wizard => Parameters(wizard).PortNumber = secondPort));
				Play(user, Field<Button>(panel, "_editService"));
				Assert.AreSame(service, list.Items.Cast<object>().Single());
				Assert.IsTrue(service.IsRunning);
				Assert.IsTrue(Listens(secondPort));
				Assert.IsFalse(Listens(firstPort));

				// Delete, after the question.
				user.Enqueue(() => OnMessageBox("Yes"));
				Play(user, Field<Button>(panel, "_deleteService"));
				Assert.AreEqual(0, list.Items.Count);
				Assert.IsFalse(Listens(secondPort));
				// Mono keeps the panel's list menu (a ContextMenuStrip) after it is disposed, and through
				// its item's handler the panel; the panel lets its presenter go, which would keep the
				// application's services, of which only one may exist at a time.
				typeof(IOServicesPanel).GetField("Presenter", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(panel, null);
			}
		}

		/// <summary>Clicks the button and answers its dialogs with the queued steps, one per tick.</summary>
		private static void Play(Queue<Func<bool>> user, Button button)
		{
			using (var timer = new Timer { Interval = 100 })
			{
				timer.Tick += (s, e) =>
				{
					if (user.Count > 0 && user.Peek()())
						user.Dequeue();
				};
				timer.Start();
				button.PerformClick();
			}
			Assert.AreEqual(0, user.Count, "every dialog came up");
		}

		/// <summary>Does something on the wizard's shown page, then presses Next (Finish on the last page).</summary>
		private static bool OnWizard(Action<ServiceWizard> act)
		{
			ServiceWizard wizard = Application.OpenForms.OfType<ServiceWizard>().FirstOrDefault(form => form.Visible);
			if (wizard == null) return false;
			act(wizard);
			((Button)Field<WizardControl>(wizard, "_wizard").NextButton).PerformClick();
			return true;
		}

		private static bool OnMessageBox(string button)
		{
			Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.GetType().Name == "MessageBoxForm" && form.Visible);
			if (box == null) return false;
			Field<Button[]>(box, "buttons").First(item => item != null && item.Text.Replace("&", "") == button).PerformClick();
			return true;
		}

		private static InternetProtocolParameters Parameters(ServiceWizard wizard)
		{
			var parameters = (DigitalOutputServiceParameters)Field<PropertyGrid>(wizard, "_servicePropertyGrid").SelectedObject;
			return (InternetProtocolParameters)parameters.ConnectionParameters;
		}

		private static bool Listens(int port)
		{
			using (var client = new TcpClient())
			{
				try
				{
					client.Connect(IPAddress.Loopback, port);
					return true;
				}
				catch (SocketException)
				{
					return false;
				}
			}
		}

		private static int[] FreePorts(int count)
		{
			var listeners = Enumerable.Range(0, count).Select(i => new TcpListener(IPAddress.Loopback, 0)).ToArray();
			foreach (TcpListener listener in listeners)
				listener.Start();
			int[] ports = listeners.Select(listener => ((IPEndPoint)listener.LocalEndpoint).Port).ToArray();
			foreach (TcpListener listener in listeners)
				listener.Stop();
			return ports;
		}

		private static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}
	}
}
