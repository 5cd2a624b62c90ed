using System.Collections.Generic;
using EvraRen.Domain.DataTypes.IO;

namespace EvraRen.Presenter.Base.Services.IO
{
    /// <summary>
    /// The IO service parameters loaded / saved from / to the presenter's .config file.
    /// </summary>
    public class IOServiceParameters
    {
        public IOServiceParameters()
        {
            // Starts with an empty list so that a parameters object with no stored services still
            // gives an empty, non-null list.
            ServiceParametersList = new List<ServiceParametersBase>();
        }

        /// <summary>
        /// List of service parameters.
        /// </summary>
        public List<ServiceParametersBase> ServiceParametersList { get; set; }
    }
}
