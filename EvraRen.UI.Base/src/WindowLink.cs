using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EvraRen.Presenter.Base;
using EvraRen.UI.Controls;
using log4net;

namespace EvraRen.UI.Base {
    /// <summary>
    /// Connects main application window along with all user inteface panels being displayed to corresponding presenters.
    /// It also provides connecting other objects to the WinForms UI.
    /// </summary>
    sealed class WindowLink : IUserInterfaceLink {
        /// <summary>
        /// An instance of logger.
        /// </summary>
        static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// A WinForms window used to display user interface panels and interconnect them to presenters.
        /// </summary>
        private Form _form;

        /// <summary>
        /// View is about the close, no more event should be processed (e.g. click, text changed or combobox selection change).
        /// </summary>
        private volatile bool _isFormClosingOrClosed = false;

        /// <summary>
        /// Number of skipped events from Form to presenter.
        /// <seealso cref="RunBlocking"/>
        /// </summary>
        private volatile int _skippedEvents = 0;

        // <summary> user interface panels being displayed inside of WinForms window. </summary>
        private readonly List<IView> _views = new List<IView>();

        /// <summary>
        /// Constructor that stores a reference to WinForms window and interconnects panels and presenters. Sets the windows procedure
        /// to a specialized version.
        /// </summary>
        /// <param name="id"> An identifier of a main application window (Window). </param>
        /// <param name="form"> A form that will be used to display user interface panels. </param>
        /// <exception cref="ArgumentException"> Thrown when form does not implement the IWindow interface. </exception>
        public WindowLink(WindowId id, Form form) {
            // We have to ignore window messages because they can call Form.Close() method and destroy us.
            ProcessApplicationEventsWhenClosing = true;
            
            // Only a form implementing IWindowView can be linked. The form itself is always the
            // first view.
            var win = form as IWindowView;
            if (win == null)
                throw new ArgumentException("Specified window must implement the IWindow interface.");
            _form = form;
            _views.Add(win);
            // Nested IView controls at any depth are collected, so every view receives the id and
            // this link.
            AddAllPanelsToViews(form.Controls);
            foreach (IView view in Views) {
                view.Id = id;
                view.Link = this;
            }

            // Attatch to the Load and Close events
            form.Load += Window_Load;
            form.FormClosing += Window_FormClosing;

            // Force handle creation
            IntPtr unused = form.Handle;
        }

        #region IUserInterfaceLink

        public IReadOnlyList<IView> Views {
            get { return _views; }
        }

        public PresenterLocator Locator { get; private set; }

        public IWindowView Window {
            get {
                return _form as IWindowView;
            }
        }

        /// <summary>
        /// Initializes edges between presenters (located in locator param) and user interface panels (mostly CBs throughout the entire form).
        /// </summary>
        /// <param name="locatorWithAllRegisteredViews"> A locator of presenters for the window being built. </param>
        /// <exception cref="InvalidOperationException"> Initialize method can be called only once. </exception>
        public void Initialize(PresenterLocator locatorWithAllRegisteredViews) {
            if (locatorWithAllRegisteredViews == null)
                throw new ArgumentNullException("locatorWithAllRegisteredViews");
            if (Locator != null) {
                throw new InvalidOperationException("The Initialize() methods has already been called.");
            }
            // Locator is assigned before Reinitialize because Reinitialize requires it, and a
            // second call to Initialize is rejected.
            Locator = locatorWithAllRegisteredViews;
            Reinitialize();
        }

        /// <summary>
        /// Called for reinitialization of presenters if new (test) view/window is connected and presenters must connect to it again.
        /// </summary>
        public void Reinitialize() {
            if (Locator == null)
                throw new InvalidOperationException("The Initialize() must be called first.");
            foreach (var view in Views) {
                // Tell the view which presenter is being initialized
                Locator.SetRequiredView(view);
                // Connect a view to a presenter and vice versa 
                view.Reinitialize(Locator);
                Locator.SetRequiredView(null);
            }
        }

        #endregion

        /// <summary>
        /// Produces textual information about object.
        /// </summary>
        /// <returns>text describing the object</returns>
        public override string ToString() {
            return "WindowLink: " + (_form != null ? _form.Text : "null");
        }

        public event EventHandler WindowClosed;

        void Window_Load(object sender, EventArgs e) {
            try {
                // Failures are logged rather than rethrown, so a faulty presenter does not stop
                // the form from loading.
                Locator.InitializePresentersIfNotInitialized();
            }
            catch (Exception ex) {
                _log.Error("Failed to initialize presenters in Form.Load", ex);
            }
        }

        void Window_FormClosing(object sender, FormClosingEventArgs e) {
            try {
                // Any single view can veto the close, and the veto is checked before the
                // window-level checks.
                if (Views.Any(view => view.VetoWindowClose)) {
                    e.Cancel = true;
                    return;
                }
                
                var closableWin = Window as ICloseableWindowView;
                if (closableWin != null) {
                    if (!closableWin.CanClose()) {
                        e.Cancel = true;
                        return;
                    }
                }
                
                var hideableWin = Window as IHideableWindowView;
                if (hideableWin != null) {
                    if (!hideableWin.CloseNotHide) {
                        e.Cancel = true;
                        // Hideable windows are hidden instead of closed unless CloseNotHide is
                        // set, so their presenters and views stay alive.
                        Window.Hide();
                        return;
                    }
                }

                // Try to "disable" events from the Form
                _isFormClosingOrClosed = true;

                // Messages and events can still come at this point, e.g. WM_KILLFOCUS etc.
                // Event handlers can also ask form to be closed again between instructions!
                if (ProcessApplicationEventsWhenClosing) {
                    Application.DoEvents();
                }

                // No more events should be processed!
                if (Locator != null) {
                    // Presenters are released before views free their resources, so no presenter
                    // touches a view that has already been released.
                    Locator.ReleasePresentersIfInitialized();
                }
                foreach (var view in Views) {
                    view.ReleaseResources();
                }

                // Revoke the external variables
                var handler = WindowClosed;
                if (handler!=null) handler(sender, EventArgs.Empty);

                // Help the GC to get rid of unnecessary stuff
                _form = null; 
                Locator = null;
                _views.Clear();
            }
            catch (Exception ex) {
                _log.Error("Failed to release presenters in Form.Closing", ex);
            }
        }

        /// <summary>
        /// Adds all controls that implements IView interface. All their children controls are processed as well.
        /// The panels of all controls are added to _views field of type List IView. This method is called
        /// recuresively.
        /// </summary>
        /// <param name="controlCollection"> A parent control to all other controls within a window. </param>
        void AddAllPanelsToViews(Control.ControlCollection controlCollection) {
            foreach (Control control in controlCollection) {
                var view = control as IView;
                if (view != null)
                    _views.Add(view);
                AddAllPanelsToViews(control.Controls);
            }
        }

        /// <summary>
        /// Process pending application events while the close of window/view is in process.
        /// <seealso cref="RunBlocking"/>
        /// </summary>
        public bool ProcessApplicationEventsWhenClosing { get; set; }

        /// <summary>
        /// Called from events signaling changes in UI controls (e.g. combo changed, text changed...)
        /// The handler is skipped if view (or its parents) is just about to be closed or events are being skipped.
        /// </summary>
        /// <param name="handler">event handler</param>
        public void RunEventHandler(Action handler) {
            // Handlers are dropped while the window closes and while a RunBlocking call is
            // running, which keeps programmatic UI updates from feeding back to presenters.
            if (_isFormClosingOrClosed || _skippedEvents > 0) {
                return;
            }
            handler();
        }

        /// <summary>
        /// Generates method that can be called from other threads (to get into UI thread) while skipped flag is already set.
        /// </summary>
        /// <param name="method"></param>
        private Action DecorateMethodWithSkippedEvents(Action method) {
            return () => {
                // Decremented also when method throws (Mono's list boxes throw on a new data
                // source while too short to show an item): else the window's later UI events
                // would stay suppressed.
                _skippedEvents++;
                try {
                    method();
                }
                finally {
                    _skippedEvents--;
                }
            };
        }

        /// <summary>
        /// Executes method that may be initiated by non UI thread in UI thread (locks UI).
        /// </summary>
        /// <remarks>
        /// If current thread is the UI thread method is executed.
        /// If current thread is another thread but the UI thread (and thus Form event loop is paused because of sync with us)
        /// then this method is executed (and acquire lock on UI).
        /// If current thread is another thread and UI thread is not waiting for us, then the method is scheduled to run in UI thread.
        /// </remarks>
        /// <param name="method">called method</param>
        /// <exception cref="ArgumentNullException">When method is null.</exception>
        public void RunBlocking(Action method) {
            if (method == null) throw new ArgumentNullException("method");
            // Calls arriving after closing starts are dropped silently, because the form reference
            // may already be cleared.
            if (_isFormClosingOrClosed) {
                return;
            }
            _form.InvokeIfRequired(DecorateMethodWithSkippedEvents(method));
        }
    }
}
