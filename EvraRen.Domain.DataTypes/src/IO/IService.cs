using System;
using System.ComponentModel;

namespace EvraRen.Domain.DataTypes.IO
{
    /// <summary>An input or output service of the application (serial, analog, API, ...).</summary>
    public interface IService
    {
        /// <summary>The text the service is shown with.</summary>
        string Description { get; }

        int Id { get; }

        ServiceParametersBase ServiceParameters { get; }

        ServiceState ServiceState { get; }

        /// <summary>The last error message, if any.</summary>
        string ErrorMessage { get; }

        bool IsRunning { get; }

        event EventHandler StateChanged;

        /// <summary>Stops the service, takes the new parameters and starts it again.</summary>
        void ChangeServiceParameters(ServiceParametersBase pars);

        /// <summary>The number of values sent since the last call.</summary>
        int GetAndResetDataCounter();
    }

    /// <summary>
    /// The state of a service. It is one of three; the services name them in two ways
    /// (Running/Active, Stopped/Inactive, Error/CommError).
    /// </summary>
    [TypeConverter(typeof(Utilities.DescriptionEnumConverter))]
    public enum ServiceState
    {
        [Description("Stopped")]
        Stopped = 0,
        Inactive = Stopped,

        [Description("Running")]
        Started = 1,
        Running = Started,
        Active = Started,

        [Description("Error")]
        Stalled = 2,
        Error = Stalled,
        CommError = Stalled,
    }
}
