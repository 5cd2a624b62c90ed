using System;
using System.Collections.Generic;
using EvraRen.Domain.DataTypes.IO;

namespace EvraRen.Presenter.Base.Services.IO
{
    /// <summary>
    /// Storage for IO services with list of outputs and inputs.
    /// </summary>
    public interface IIOServiceStorage
    {
        /// <summary>
        /// List of all IO services.
        /// </summary>
        IReadOnlyList<IService> Services { get; }

        /// <summary>
        /// This event occures when a service was deleted.
        /// </summary>
        event EventHandler ServiceDeleted;

        /// <summary>
        /// This event occurs when state of service is changed.
        /// </summary>
        event EventHandler ServiceStateChanged;
    }
}
