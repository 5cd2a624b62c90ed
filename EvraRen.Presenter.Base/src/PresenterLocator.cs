/*
 * Builds presenters by reflection and fills each one's single non-public constructor with
 * registered views, matched by interface type, or with the application UI services. A locator may
 * sit under a primary locator. View lookups, presenter lookups and the required view then also
 * reach the primary, so a secondary group can reuse what the primary holds. Views and presenters
 * are registered first. InitializePresentersIfNotInitialized then initializes the presenters and
 * closes registration, and ReleasePresentersIfInitialized releases them and empties the group.
 * Presenters are handed out as Lazy wrappers whose Value checks that initialization has already
 * happened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EvraRen.Utilities;

namespace EvraRen.Presenter.Base
{
    /// <summary>
    /// AddViews, CreatePresenter and GetPresenter all throw once the locator is initialized. They
    /// work again after ReleasePresentersIfInitialized resets the flag.
    /// </summary>
    public sealed class PresenterLocator : IPresenterFactory
    {
        private readonly SingleObjectContainer<ApplicationUiServices> _appServices;
        /// <summary>
        /// Null when this locator is itself a primary; otherwise the primary whose views and
        /// presenters this locator also consults.
        /// </summary>
        private readonly PresenterLocator _primaryLocatorOrNull;
        /// <summary>
        /// Maps each created presenter to the views injected into its constructor, including array
        /// elements. GetExistingPresenter uses this map for the required-view check.
        /// </summary>
        private readonly IDictionary<IInitializablePresenter, IList<IView>> _presenters = new Dictionary<IInitializablePresenter, IList<IView>>();
        /// <summary>
        /// Holds registered views keyed by each interface type they expose. One view can appear
        /// under several keys, and one key can hold several views.
        /// </summary>
        private readonly IDictionary<Type, IList<IView>> _views = new Dictionary<Type, IList<IView>>();
        private bool _isInitialized;
        /// <summary>
        /// When set, a presenter found by GetExistingPresenter must have been built with this exact
        /// instance if it holds any view of the same runtime type.
        /// </summary>
        private IView _requiredView;

        public PresenterLocator(PresenterLocator primaryLocatorOrNull, SingleObjectContainer<ApplicationUiServices> appServices)
        {
            if (appServices == null) { throw new ArgumentNullException("appServices"); }
            _primaryLocatorOrNull = primaryLocatorOrNull;
            _appServices = appServices;
        }

        // ---

        public PresenterLocator PrimaryLocatorOrSelf
        {
            // Goes up only one level and returns this locator's own primary field, not the
            // primary's PrimaryLocatorOrSelf.
            get { return _primaryLocatorOrNull ?? this; }
        }

        // ---

        public Lazy<T> GetPresenter<T>() where T : IInitializablePresenter
        {
            if (_isInitialized) { throw new ApplicationException("Presenters have already been initialized."); }

            // Searches the primary first, so a presenter created on the primary is returned here
            // too.
            var presenter = GetExistingPresenter<T>();
            // A missing presenter yields null rather than an exception, so callers must check for
            // it.
            if (presenter == null) { return null; }

            return WithCheck(presenter);
        }

        public Lazy<BaseT> CreatePresenter<T, BaseT>()
            where T : IInitializablePresenter, BaseT
            where BaseT : IInitializablePresenter
        {
            if (_isInitialized) { throw new ApplicationException("Presenters have already been initialized."); }

            // GetExistingPresenter also searches the primary, so a presenter type already created
            // there cannot be created again in this group.
            if (GetExistingPresenter<T>() != null)
            {
                ThrowDetailedException<T>("Presenter type already exists in the group");
            }

            IList<IView> flatViews;
            // flatViews receives every view injected into the constructor. It is stored with the
            // presenter for later required-view checks.
            var newItem = CreateNewPresenter<T>(out flatViews);
            _presenters.Add(newItem, flatViews);

            return WithCheck((BaseT)(IInitializablePresenter)newItem);
        }

        public Lazy<T> CreatePresenter<T>() where T : IInitializablePresenter
        {
            return CreatePresenter<T, T>();
        }

        public void AddViews(IEnumerable<IView> views)
        {
            if (_isInitialized) { throw new ApplicationException("Presenters have already been initialized."); }

            // Each view is indexed under every interface that GetTopLevelInterfaces returns for
            // its runtime type, so a constructor parameter of any of those interface types can
            // receive it.
            foreach (var view in views)
            {
                foreach (var interfaceType in view.GetType().GetTopLevelInterfaces())
                {
                    if (!_views.ContainsKey(interfaceType))
                    {
                        _views[interfaceType] = new List<IView>();
                    }
                    // Duplicates are not filtered. Adding the same view twice lists it twice, and
                    // a single-view parameter of that type then fails with the multiple-views
                    // error.
                    _views[interfaceType].Add(view);
                }
            }
        }

        public void SetRequiredView(IView requiredView)
        {
            // The required view is also pushed up to the primary, so the check in
            // GetExistingPresenter, which starts at the primary, uses the same instance on both
            // levels.
            if (_primaryLocatorOrNull != null) { _primaryLocatorOrNull.SetRequiredView(requiredView); }
            _requiredView = requiredView;
        }

        public void InitializePresentersIfNotInitialized()
        {
            if (!_isInitialized)
            {
                // The flag is set before the presenters are initialized. Lazy values read inside
                // InitializeOnFirstShow therefore pass the locator check and fail only if that
                // particular presenter is not yet initialized.
                _isInitialized = true;
                PrintPresenterInitInfo();

                // Lazily used presenters initialization
                foreach (var item in _presenters.Keys.Reverse())
                {
                    // Presenters are visited in reverse of the dictionary's key order, and any
                    // already flagged Initialized are skipped.
                    if (!item.Initialized)
                    {
                        item.InitializeOnFirstShow();
                    }
                }

                // Registers this locator's type with InstanceChecker.Instance; the matching Remove
                // call is in ReleasePresentersIfInitialized.
                InstanceChecker.Instance.Add(GetType());
            }
        }

        public void ReleasePresentersIfInitialized()
        {
            if (_isInitialized)
            {
                PrintPresenterReleaseInfo();

                // Lazily used presenters release
                foreach (var item in _presenters.Keys)
                {
                    if (item.Initialized)
                    {
                        item.ReleaseOnClosing();
                    }
                }

                _isInitialized = false;
                InstanceChecker.Instance.Remove(GetType());
            }

            // Clearing runs even when the locator was never initialized, so presenters that were
            // created but never initialized are dropped too. A new group can then be built in the
            // same locator.
            _presenters.Clear();
        }

        private ReadonlyAggregatedDictionary<Type, IList<IView>> GetAllViews()
        {
            // A secondary locator reads the primary's view map and its own through one read-only
            // dictionary, so its presenters can receive views registered on either locator.
            return _primaryLocatorOrNull == null
                ? new ReadonlyAggregatedDictionary<Type, IList<IView>>(_views)
                : new ReadonlyAggregatedDictionary<Type, IList<IView>>(
                    _primaryLocatorOrNull._views, _views);
        }

        private T CreateNewPresenter<T>(out IList<IView> flatViews) where T : IInitializablePresenter
        {
            // NonPublic instance constructors include protected, private and internal ones, and
            // public constructors are not considered. The presenter type must declare exactly one
            // non-public constructor.
            var constructors = typeof(T).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic);
            // ThrowDetailedException always throws, so execution never continues past a failed
            // check in this method.
            if (constructors.Length != 1) { ThrowDetailedException<T>("Presenter must have exactly one protected constructor"); }

            var allViews = GetAllViews();

            var args = new List<object>();
            var flatViewsList = new List<IView>();

			foreach (var parameterInfo in constructors[0].GetParameters())
            {
                var type = parameterInfo.ParameterType;
                // The element types of the IEnumerable<> interfaces that the parameter type
                // implements decide the case. None means a single value, one means an array of
                // views, and more than one is rejected.
                var arrayTypes = type.GetFirstArgumentTypesOfGenericInterface(typeof(IEnumerable<>));

                if (arrayTypes.Length == 0)
                {
                    IList<IView> viewContainer;
                    // A registered view takes priority, so the services are injected only for a
                    // parameter type that has no views registered under it.
                    if (allViews.TryGetValue(type, out viewContainer))
                    {
                        if (viewContainer.Count != 1)
                        {
                            ThrowDetailedException<T>("Cannot map multiple views to one non-array parameter", type);
                        }
                        args.Add(viewContainer[0]);
                        flatViewsList.Add(viewContainer[0]);
                    }
                    else if (typeof(ApplicationUiServices).IsAssignableFrom(type))
                    {
                        // Every presenter that asks for the services receives the object returned
                        // by the shared container.
                        args.Add(_appServices.Get());
                    }
                    else
                    {
                        ThrowDetailedException<T>("Specified view interface has not been registered", type);
                    }
                }
                else if (arrayTypes.Length == 1)
                {
                    IList<IView> viewContainer;
                    if (allViews.TryGetValue(arrayTypes[0], out viewContainer))
                    {
                        if (viewContainer.Count == 0)
                        {
							ThrowDetailedException<T>("At least one view of the specified type must be registered", arrayTypes[0]);
                        }
                        // Views are ordered by Id.CamStorageIndex. For example, views with indices
                        // 2, 0 and 1 arrive in the order 0, 1, 2.
                        viewContainer = viewContainer.OrderBy(item => item.Id.CamStorageIndex).ToArray();
                        // Array.CreateInstance builds an array of the exact element type, such as
                        // an array of the view interface rather than IView[], so Invoke matches a
                        // parameter declared with that array type. Array.Copy then casts each
                        // element into it.
                        var viewContainerPerfectForPresenter = Array.CreateInstance(arrayTypes[0], viewContainer.Count);
                        Array.Copy(viewContainer.ToArray(), viewContainerPerfectForPresenter, viewContainer.Count);
                        args.Add(viewContainerPerfectForPresenter);
                        flatViewsList.AddRange(viewContainer);
                    }
                    else
                    {
                        ThrowDetailedException<T>("Specified view interface has not been registered", arrayTypes[0]);
                    }
                }
                else
                {
                    ThrowDetailedException<T>("Specified type implements more than one IEnumerable", type);
                }
            }

            flatViews = flatViewsList;
            // Arguments are passed in constructor parameter order. An exception thrown by the
            // constructor reaches the caller wrapped in TargetInvocationException.
            return (T)constructors[0].Invoke(args.ToArray());
        }

        private T GetExistingPresenter<T>() where T : IInitializablePresenter
        {
            if (_primaryLocatorOrNull != null)
            {
                var presenter = _primaryLocatorOrNull.GetExistingPresenter<T>();
                if (presenter != null) { return presenter; }
            }

            // OfType also matches subclasses and implementers. If T is a base type shared by two
            // presenters in the group, the lookup throws instead of choosing one.
            var presenters = _presenters.Keys.OfType<T>().ToArray();

            if (presenters.Length > 1) { ThrowDetailedException<T>("All presenters must be unique"); }
            if (presenters.Length == 0) { return default(T); }

            if (_requiredView != null)
            {
                var availableViews = _presenters[presenters[0]];

                var requestedViewInstance = availableViews.FirstOrDefault(view => view.GetType() == _requiredView.GetType());
                var requestedViewIsActualInstance = availableViews.FirstOrDefault(view => view == _requiredView) != null;

                // Example: the presenter was built with view A, and the required view B has the
                // same runtime type as A but is not A. A matches by type, B is not in the list,
                // and the lookup throws. If no injected view has B's type, the presenter is
                // returned without a check.
                if (requestedViewInstance != null && !requestedViewIsActualInstance)
                {
                    ThrowDetailedException<T>("Presenter exists, but has not been created with the required view", _requiredView.GetType());
                }
            }

            return presenters[0];
        }

        private Lazy<T> WithCheck<T>(T presenter) where T : IInitializablePresenter
        {
            // Lazy caches an exception thrown by its factory. A Value read too early therefore
            // keeps throwing the same exception even after initialization finishes, and that
            // wrapper stays unusable.
            return new Lazy<T>(() =>
            {
                CheckIfPresenterIsInitialized(presenter);
                return presenter;
            });
        }

        private void CheckIfPresenterIsInitialized(IInitializablePresenter presenter)
        {
            if (!_isInitialized)
            { throw new ApplicationException("PresenterLocator must be initialized at this point. You are probably calling Presenter methods in IView.Initialize()."); }
            if (presenter == null)
            { throw new ApplicationException("Presenter must exist at the point. Logic error."); }
            if (!presenter.Initialized)
            { throw new ApplicationException("Presenter must exist be initialized at this point. You are probably calling Presenter methods in IView.Initialize()."); }
        }

        private void PrintPresenterGroupInfo()
        {
            var firstPres = _presenters.Values.FirstOrDefault();
            if (firstPres != null)
            {
                firstPres.FirstOrDefault();
            }
        }

        private void PrintPresenterInitInfo()
        {
            PrintPresenterGroupInfo();

            foreach (var presPair in _presenters.Reverse())
            {
                foreach (var viewPair in presPair.Value)
                {
                }
            }
        }

        private void PrintPresenterReleaseInfo()
        {
            PrintPresenterGroupInfo();
        }

        private static void ThrowDetailedException<PresenterT>(string message, Type paramType = null)
        {
            var paramTypeStr = paramType != null ? "; Parameter = " + paramType.Name : "";
            // For example, a presenter type named MainPresenter without a parameter type gives
            // "Presenter type already exists in the group: Presenter = MainPresenter".
            throw new ArgumentException(message + ": Presenter = " + typeof(PresenterT).Name + paramTypeStr);
        }
    }
}
