/*
 * Maps window view interfaces found in a UI assembly to the Form classes that implement them,
 * creates those forms on request, and tracks each live window as a WindowLink in a locked list.
 * Creating a window builds its link, registers the link's views with a PresenterLocator, and only
 * then initializes the link with that locator. Windows in one scene group share a locator, and a
 * window added to an existing group chains its locator to the group's primary one. Lookup, release
 * and reinitialization all go through the link list, and a link leaves the list when its window
 * raises its closed event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Services;
using EvraRen.Utilities;

namespace EvraRen.UI.Base.Services {
	public sealed class WindowManager : SingleInstanceClass<WindowManager>, IViewFactory {
		private readonly SingleObjectContainer<ApplicationUiServices> _appServices;
		/// <summary>
		/// Every read and write locks on this list itself, and lookups copy their matches to arrays
		/// inside the lock, so callers iterate a snapshot.
		/// </summary>
		private readonly IList<WindowLink> _links = new List<WindowLink>();
		/// <summary>
		/// Built once in the constructor; the key is the window's top-level interface, using its
		/// generic definition when that interface is generic.
		/// </summary>
		private readonly IDictionary<Type, Type> _windowToFormType;

		public WindowManager(Assembly uiAssembly, SingleObjectContainer<ApplicationUiServices> appServices) {
			if (uiAssembly == null) {
				throw new ArgumentNullException("uiAssembly");
			}
			if (appServices == null) {
				throw new ArgumentNullException("appServices");
			}
			_windowToFormType = GetInterfaceToFormTypeMap(uiAssembly);
			_appServices = appServices;
		}

		public T CreateWindow<T>(WindowId id) where T : class, IWindowView {
			if (id == null) {
				throw new ArgumentNullException("id");
			}

			PresenterLocator primarySharedLocator = null;
			// A SceneGroupIndex of -1 means no group; otherwise the group must already exist, and
			// its windows must all resolve to one primary locator.
			if (id.SceneGroupIndex != -1) {
				WindowLink[] groupLinks = GetWindowLinksByGroupId(id.SceneGroupIndex);
				if (groupLinks.Length == 0) {
					throw new ArgumentException("Specified group does not exist. Create one by calling CreateGrouppedWindows().");
				}

				PresenterLocator[] locators = groupLinks.Select(groupLink => groupLink.Locator.PrimaryLocatorOrSelf).ToArray();
				// For example, three links in group 2 that all return locator L give one distinct
				// value, so L becomes the shared primary locator.
				if (locators.Distinct().Count() != 1) {
					throw new InvalidOperationException("Windows within the specified group contain distinct locators.");
				}

				primarySharedLocator = locators[0];
			}

			return CreateWindow<T>(id, primarySharedLocator);
		}

		public T CreateStandaloneWindow<T>(WindowId id) where T : class, IWindowView {
			if (id == null) {
				throw new ArgumentNullException("id");
			}

			return CreateWindow<T>(id, null);
		}

		private T CreateWindow<T>(WindowId id, PresenterLocator primarySharedLocator) where T : class, IWindowView {
			if (id == null) {
				throw new ArgumentNullException("id");
			}

			// make sure the id holds the correct type
			var id2 = new WindowId(typeof(T), id.CamStorageIndex, id.CameraCount, id.SceneType, id.SceneGroupIndex);
			// Throws if a window with an equal id is already tracked; otherwise the new link is
			// already in the list before its locator exists.
			var link = CreateWindowWithoutLocator(id2);

			// Each window gets its own locator, which is standalone when primarySharedLocator is
			// null.
			var locator = new PresenterLocator(primarySharedLocator, _appServices);

			// Adds views to the locator
			locator.AddViews(link.Views);

			// Constructs the actual window
			link.Initialize(locator);
			// The cast holds because the form was chosen from typeof(T) through id2.
			return (T) link.Window;
		}

		public void CreateGrouppedWindows(params WindowId[] ids) {
			if (ids == null) {
				throw new ArgumentNullException("ids");
			}
			// An empty array creates nothing and returns silently.
			if (ids.Length == 0) {
				return;
			}

			var groupId = ids[0].SceneGroupIndex;
			if (ids.Any(id => id.SceneGroupIndex != groupId)) {
				throw new ArgumentException("All group ids must be the same.", "ids");
			}

			if (groupId == -1) {
				throw new InvalidOperationException("Group id must be valid.");
			}

			if (GetWindowsByGroupId(groupId).Length != 0) {
				throw new InvalidOperationException("Specified groupId already exists.");
			}

			// Ids are created and listed one by one, so an exception on a later id leaves the
			// earlier windows tracked but not initialized.
			var links = ids.Select(CreateWindowWithoutLocator).ToArray();

			var groupLocator = new PresenterLocator(null, _appServices);

			// Workflow workaround to gather locators without causing links to intitialize.
			links.ForEach(link => groupLocator.AddViews(link.Views));
			// Initialization starts only after the loop above has registered every link's views,
			// so each link initializes against the complete group locator.
			links.ForEach(link => link.Initialize(groupLocator));
		}

		public T GetWindow<T>(WindowId id) where T : class, IWindowView {
			// The view type stored in id is not used; T supplies it.
			return GetWindow<T>(id.CamStorageIndex, id.SceneGroupIndex);
		}

		public T GetWindow<T>(int index, int groupId) where T : class, IWindowView {
			// A probe id is built with a camera count of 0 and SceneGroupConfigType.Null, and it
			// is matched against each window's id with ==; no match returns null.
			var link = GetWindowLinkById(new WindowId(typeof(T), index, 0, SceneGroupConfigType.Null, groupId));
			if (link == null) {
				return null;
			}

			return (T) link.Window;
		}

		public T[] GetWindowsOfType<T>() where T : class, IWindowView {
			lock (_links) {
				return _links.Select(link => link.Window).OfType<T>().ToArray();
			}
		}

		public IWindowView[] GetWindowsByGroupId(int groupId) {
			return GetWindowLinksByGroupId(groupId).Select(link => link.Window).ToArray();
		}

		public void ReleaseWindows(params WindowId[] ids) {
			// Ids are widened to whole groups, and Distinct makes a shared group locator release
			// once; grouped windows on locator L plus a standalone window on M release L and M
			// once each.
			GetWindowLinks(ids).Select(link => link.Locator).Distinct().ToArray().ForEach(
				locator => locator.ReleasePresentersIfInitialized()
			);
		}

		public void ChangeWindowId<T>(WindowId newId) where T : class, IWindowView {
			// The id can only change when exactly one live window of type T exists; zero or two
			// throw.
			WindowId[] id = GetWindowsOfType<T>().Select(win => win.Id).ToArray();
			if (id.Length != 1) {
				throw new ArgumentException("WindowId can be changed for unique windows only.");
			}

			// Every view of that link is given the new id.
			GetWindowLinkById(id[0]).Views.ForEach(view => view.Id = newId);
		}

		public void InitializeWindows(params WindowId[] ids) {
			var links = GetWindowLinks(ids);
			// All links are reinitialized first, and presenters are then initialized once per
			// distinct locator.
			links.ForEach(link => link.Reinitialize());
			links.Select(link => link.Locator).Distinct().ToArray().ForEach(
				locator => locator.InitializePresentersIfNotInitialized()
			);
		}

		public void RunOnUIThread(Action method) {
			// Exactly one main view must be open, and its link runs the method through
			// RunBlocking.
			var winWithDispatcher = GetWindowsOfType<ICommonApplicationMainView>();
			if (winWithDispatcher.Length == 0) {
				throw new NullReferenceException("IMainView was not found.");
			}
			if (winWithDispatcher.Length > 1) {
				throw new InvalidProgramException("Program can have only one IMainView.");
			}
			winWithDispatcher[0].Link.RunBlocking(method);
		}

		private WindowLink CreateWindowWithoutLocator(WindowId id) {
			if (GetWindowLinkById(id) != null) {
				throw new ArgumentException("Window with the same id already exists.");
			}

			// Generic views are looked up by their generic definition, which matches how the map
			// keys are built.
			var tType = id.ViewType.GetGenericTypeDefinitionIfApplicable();
			if (!_windowToFormType.ContainsKey(tType)) {
				throw new ApplicationException(
					"The specified type is not a top level interface derived from IWindow or was not found in the assembly."
				);
			}

			// For a generic view, the form type is closed over id.ViewType's type arguments, and
			// Activator then calls its public parameterless constructor.
			var win = (Form) Activator.CreateInstance(_windowToFormType[id.ViewType.GetGenericTypeDefinitionIfApplicable()].GetConcreteTypeFromGenericTypeIfApplicable(id.ViewType));
			var link = new WindowLink(id, win);
			// The handler removes this link from the list when the window closes.
			link.WindowClosed += Link_WindowClosed;

			lock (_links) {
				_links.Add(link);
			}

			InstanceChecker.Instance.Add(id.ViewType);
			return link;
		}

		private WindowLink GetWindowLinkById(WindowId id) {
			WindowLink[] res;
			lock (_links) {
				// Matching uses == on WindowId, and two or more matches throw instead of returning
				// one of them.
				res = _links.Where(link => link.Window.Id == id).ToArray();
			}

			if (res.Length == 0) {
				return null;
			}
			if (res.Length > 1) {
				throw new ArgumentException("More than one links found. Somehow more windows with the same id have been created.");
			}
			return res[0];
		}

		private WindowLink[] GetWindowLinksByGroupId(int groupId) {
			if (groupId == -1) {
				throw new ArgumentException("Valid groupId must be specified.");
			}

			lock (_links) {
				return _links.Where(link => link.Window.Id.SceneGroupIndex == groupId).ToArray();
			}
		}

		/// <summary>
		/// Gets all windows of specified ids and optionaly all windows in the same group if the window
		/// belongs to a group.
		/// </summary>
		private WindowLink[] GetWindowLinks(params WindowId[] ids) {
			var links = ids.Select(GetWindowLinkById).ToArray();

			var groupLinks = new List<WindowLink>();
			foreach (var link in links) {
				var groupId = link.Window.Id.SceneGroupIndex;
				if (groupId != -1) {
					groupLinks.AddRange(GetWindowLinksByGroupId(groupId));
				}
			}

			// Distinct drops a requested window that also appears in its own group's list.
			return links.Concat(groupLinks).Distinct().ToArray();
		}

		private void Link_WindowClosed(object sender, EventArgs e) {
			// The link is found by the window's current id, so a second close event for the same
			// window throws.
			var link = GetWindowLinkById(((IWindowView) sender).Id);
			if (link == null) {
				throw new ArgumentException("Specified window has already been removed from the manager.");
			}
			// The handler is detached before the link is removed, so this link no longer calls it.
			link.WindowClosed -= Link_WindowClosed;

			lock (_links) {
				_links.Remove(link);
			}

			InstanceChecker.Instance.Remove(link.Window.Id.ViewType);
		}

		private static IDictionary<Type, Type> GetInterfaceToFormTypeMap(Assembly uiAssembly) {
			var map = new Dictionary<Type, Type>();

			// Every type in the assembly that is assignable to IWindowView must derive from Form
			// and expose exactly one top-level IWindowView interface.
			foreach (var type in uiAssembly.GetTypes()) {
				var winType = typeof(IWindowView);
				if (!winType.IsAssignableFrom(type)) {
					continue;
				}

				if (!typeof(Form).IsAssignableFrom(type)) {
					throw new ApplicationException("The concrete type must be derived from Form.");
				}

				var winTypes = type.GetTopLevelInterfaces().Where(item => winType.IsAssignableFrom(item)).ToArray();
				if (winTypes.Length != 1) {
					throw new ApplicationException("The window type does not implement exactly one interface.");
				}
				// A form that implements IEditor<Camera> is stored under IEditor<>, so two forms
				// for different arguments of the same generic interface collide and throw.
				var concreteType = winTypes[0].GetGenericTypeDefinitionIfApplicable();
				if (map.ContainsKey(concreteType)) {
					throw new ApplicationException("There is more than one type which implements the same top level interface.");
				}
				map.Add(concreteType, type);
			}
			return map;
		}
	}
}
