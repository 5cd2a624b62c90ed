using EvraRen.Domain.DataTypes.IO;

namespace EvraRen.Presenter.Base.Services.IO
{
    /// <remarks>
    /// Provides a common interface for all of the Services that the UI can interact with,
    /// regardless of the underline IO type (e.g. light/serial port/net).
    /// </remarks>
    internal interface IRunnableService : IService
    {
        /// <summary>
        /// Starts all inner IIOService services.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops all inner IIOService services.
        /// </summary>
        void Stop();
    }
}
