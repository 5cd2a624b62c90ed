using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Services;
using EvraRen.UI.Base.Services;
using EvraRen.Utilities;
using NUnit.Framework;

namespace EvraRen.Tests.UIBase
{
	/// <summary>
	/// WindowManager over made UI assemblies: one whose form has its own window interface, one
	/// whose form has two.
	/// </summary>
	[TestFixture]
	[Apartment(ApartmentState.STA)]
	public class WindowManagerTests
	{
		/// <summary>
		/// Reinitialize keeps the factory in a public field so the test can see what the link
		/// passed in.
		/// </summary>
		private const string ViewMembers = @"
		public WindowId Id { get; set; }
		public IUserInterfaceLink Link { get; set; }
		public bool VetoWindowClose { get; set; }
		public IPresenterFactory Factory;
		public void Reinitialize(IPresenterFactory factory) { Factory = factory; }
		public void ReleaseResources() { }";

		/// <summary>
		/// As in the program, the view interfaces lie in an assembly of their own (the presenters'),
		/// the forms in the UI assembly.
		/// </summary>
		private static Assembly MakeUiAssembly(string name, string views, string forms)
		{
			const string usings = "using System.Windows.Forms; using EvraRen.Presenter.Base; namespace Made { ";
			// The views assembly is built first so that the forms assembly can reference it by
			// name (name + "Views").
			MadeAssembly.Compile(name + "Views.dll", false, new[] { usings + views + " }" }, "EvraRen.Presenter.Base");
			return Assembly.LoadFrom(MadeAssembly.Compile(name + ".dll", false, new[] { usings + forms + " }" }, "EvraRen.Presenter.Base", name + "Views"));
		}

		[Test]
		public void AWindowInterfaceIsMappedToItsFormWhichIsCreatedLinkedToItsPresenters()
		{
			Assembly ui = MakeUiAssembly("MadeWindows", "public interface IMadeWindowView : IWindowView { }",
				"public class MadeWindow : Form, IMadeWindowView {" + ViewMembers + " }");
			Type viewType = ui.GetType("Made.MadeWindow").GetInterface("IMadeWindowView");
			var manager = new WindowManager(ui, new SingleObjectContainer<ApplicationUiServices>());
			var id = new WindowId(viewType, WindowId.NoSceneGroupId, 0, SceneGroupConfigType.Null, WindowId.NoSceneGroupId);

			// The view type is known only at run time, so the generic method is bound through
			// MakeGenericMethod. Single fails if a second CreateWindow overload appears.
			var window = (Form)typeof(WindowManager).GetMethods().Single(method => method.Name == "CreateWindow")
				.MakeGenericMethod(viewType).Invoke(manager, new object[] { id });
			try
			{
				Assert.AreEqual(ui.GetType("Made.MadeWindow"), window.GetType());
				var view = (IWindowView)window;
				Assert.AreEqual(id, view.Id);
				Assert.AreSame(window, view.Link.Window);
				Assert.IsInstanceOf<PresenterLocator>(window.GetType().GetField("Factory").GetValue(window), "the link initialised the view with its locator");
				var found = (Array)typeof(WindowManager).GetMethod("GetWindowsOfType").MakeGenericMethod(viewType).Invoke(manager, null);
				Assert.AreSame(window, found.Cast<object>().Single(), "the manager keeps the window");
			}
			finally
			{
				// Runs even when an assertion fails, so no form stays open on the STA thread for
				// the next test.
				window.Close();
				window.Dispose();
			}
		}

		[Test]
		public void AFormWithTwoWindowInterfacesIsRefused()
		{
			Assembly ui = MakeUiAssembly("MadeTwoViewWindows", "public interface IFirstView : IWindowView { } public interface ISecondView : IWindowView { }",
				"public class TwoViewWindow : Form, IFirstView, ISecondView {" + ViewMembers + " }");

			// The check happens in the constructor, before any window is asked for.
			var ex = Assert.Throws<ApplicationException>(() => new WindowManager(ui, new SingleObjectContainer<ApplicationUiServices>()));

			StringAssert.Contains("does not implement exactly one interface", ex.Message);
		}
	}
}
