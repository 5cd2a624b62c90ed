using EvraRen.Domain.DataTypes.IO;

namespace EvraRen.Presenter.Base.Services.IO
{
    /// <summary>
    /// Manages list of IO services: add, delete, start, stop, call for services.
    /// </summary>
    public interface IIOServiceManager : IIOServiceStorage
    {
        /// <summary>
        /// Returns True if the service name was found inside list of services.
        /// </summary>
        bool IsApiServiceAlreadyPresent { get; }

        /// <summary>
        /// Adds the service to services storage and calls ServiceStateChanged event.
        /// </summary>
        IService AddService(ServiceParametersBase serviceParameters);

        /// <summary>
        /// Deletes the service from services storage and calls ServiceDeleted event.
        /// </summary>
        void DeleteService(IService service);

        /// <summary>
        /// Returns True if the <paramref name="serviceParameters"/> are unique among other services.
        /// </summary>
        bool CheckServiceParametersUniqueness(ServiceParametersBase serviceParameters);
    }
}
