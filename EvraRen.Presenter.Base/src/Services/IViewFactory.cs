using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using EvraRen.Presenter.Base.Panels.Views;
using EvraRen.UI.Controls;

namespace EvraRen.Presenter.Base.Services
{
    /// <summary>
    /// View window factory associates view class instances with presenters.
    /// </summary><remarks>
    /// There is no need to change view's presenter after creation thus
    /// binding presenter and view in constructor could simplify code.
    /// However presenter must be injected to view before its <see cref="Form.Shown" /> event.
    /// </remarks>
    /// <example>
    /// Sample code for window creation from service factory:
    /// <code>
    /// <para>// Lazy is optional</para>
    ///	<para>private Lazy GetMeasurementPanel()</para>
    /// <para>{</para>
    /// <para>   return _serviceFactory.GetPresenter&lt;IMeasurementPanel&gt;();</para>
    /// <para>}</para>
    /// 
    ///	<para>private Lazy GetProjectExplorerPanel()</para>
    /// <para>{</para>
    /// <para>	return _serviceFactory.CreatePresenter&lt;IProjectExplorerPanel, Lazy.GetValue().View as IPanel);</para>
    /// <para>}</para>
    /// </code>
    /// </example>
    public interface IViewFactory
    {
        /// <remarks>
        /// <para>
        /// IMPORTANT: No need to specify window ID explicitly when Presenter/View pair is created thru this method if it's unique within
        /// whole domain. Therefore we recommend to keep one instance per WindowId type, if more than one instance need to be allowed,
        /// then use this method only with constructor that defines window id explicitly, since there will be two instances
        /// that refers to same WindowId class, implying automatic ID generation using application instance id won't work.
        /// </para>
        /// <para>Shall be only called from dispatched windows, otherwise it could lead to deadlock.</para>
        /// </remarks>
        [return: SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        T CreateWindow<T>(WindowId indexAndGroupId) where T : class, IWindowView;

        /// <remarks>
        /// <para>Instances must be unique within whole AppDomain, optionally also presenter must be resource independent from others presenters.</para>
        /// </remarks>
        [return: SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        T CreateStandaloneWindow<T>(WindowId id) where T : class, IWindowView;

        /// <summary>
        /// Creates several windows together as one group from their ids.
        /// </summary>
        void CreateGrouppedWindows(params WindowId[] ids);

        /// <summary>
        /// Returns the window registered under the given index and group id.
        /// </summary>
        [return: SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        T GetWindow<T>(WindowId indexAndGroupId) where T : class, IWindowView;

        /// <returns>Automatically dispatched control/window with requested. If no control was created it creates and add mappings.</returns>
        [return: SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        T GetWindow<T>(int index, int groupId) where T : class, IWindowView;

        /// <summary>
        /// Returns every managed window implementing T, possibly an empty array.
        /// </summary>
        T[] GetWindowsOfType<T>() where T : class, IWindowView;

        /// <summary>
        /// Returns all windows that share the given group id.
        /// </summary>
        IWindowView[] GetWindowsByGroupId(int groupId);

        /// <summary>
        /// Runs the action on the UI thread, for callers on background threads.
        /// </summary>
        void RunOnUIThread(Action method);

        /// <summary>
        /// Releases managed windows and clears mappings.
        /// </summary><remarks>
        /// This method is similar to <see cref="IWindowView.ReleaseResources" />, however it
        /// clears <see cref="WindowId" /> to view mappings.
        /// </remarks>
        void ReleaseWindows(params WindowId[] ids);

        /// <summary>
        /// Re-registers the single window of type T under a new id, e.g. when more than one
        /// instance of a window type is needed.
        /// </summary>
        void ChangeWindowId<T>(WindowId newId) where T : class, IWindowView;

        /// <summary>
        /// Initializes the windows with the given ids.
        /// </summary>
        void InitializeWindows(params WindowId[] ids);
    }
}
