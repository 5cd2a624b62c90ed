using System;
using System.ComponentModel;
using EvraRen.Presenter.Base.Services;
using System.Windows.Forms;

namespace EvraRen.Presenter.Base
{
    /// <summary>
    /// Common data and code for <see ref="IWindowView" /> and <see ref="IPanelView" />.
    /// </summary>
    public interface IView : IDisposable
    {
        /// <summary>
        /// Sets or returns if this view is enabled. Directly accessing <see cref="Control.Enabled" /> from
        /// <see cref="System.Windows.Forms.Form" /> thread could cause a deadlock.
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// Sets or returns the cursor displayed when mouse enters the control area of the view.
        /// </summary>
        Cursor Cursor { get; set; }

        /// <summary>
        /// Hidden from the designer and not serialized, since the id is assigned at runtime by the
        /// view factory.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        WindowId Id { get; set; }

        /// <summary>
        /// Gets or sets the user interface link (cannot be changed).
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        IUserInterfaceLink Link { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [veto window close].
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        bool VetoWindowClose { get; set; }

        /// <summary>
        /// Recreates form (isn't defined in <see cref="Control" /> thus have to be declared here).
        /// </summary>
        void Reinitialize(IPresenterFactory factory);

        /// <remarks>
        /// To release all unmanaged resources and so that the OS could reuse allocated memory
        /// if possible, this method could be called by service layer when a window with dynamic
        /// data is closed (but it isn't disposed) or when the application is already closing.
        /// </remarks>
        void ReleaseResources();
    }
}
