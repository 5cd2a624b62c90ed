// Namespaces that 003's files import with a using line but that hold no type (here or in the
// assembly their prefix names). A namespace with no type in it does not reach other assemblies,
// so they are declared here; these declarations only make the using lines valid.
namespace EvraRen.Domain.CameraCalibration { }
namespace EvraRen.Domain.Extensions { }
namespace EvraRen.Domain.Reports { }
namespace EvraRen.Domain.Settings { }
namespace EvraRen.Domain.TesterTypes { }
namespace EvraRen.Domain.TstReport { }
namespace EvraRen.Domain.Computation.CorrelationBase { }
namespace EvraRen.Domain.Computation.GraphCreation { }
namespace EvraRen.Domain.Repository.Computation.ComputedData { }
namespace EvraRen.Domain.DataTypes.AreaDistributions { }
namespace EvraRen.Domain.DataTypes.Cameras { }
namespace EvraRen.Domain.DataTypes.GraphData.Factories { }
namespace EvraRen.Domain.DataTypes.GraphData.Providers { }
namespace EvraRen.Domain.DataTypes.NumericsBridge { }
namespace EvraRen.Domain.DataTypes.PointTypes { }
namespace EvraRen.Domain.DataTypes.Reports { }
namespace EvraRen.Utilities.Cameras { }
namespace EvraRen.Utilities.DataAcquisition.Analog { }
namespace EvraRen.Utilities.ExtensionMethods { }
namespace EvraRen.Utilities.FuzzyDataSeries { }
namespace EvraRen.Utilities.Geometry { }
namespace EvraRen.Utilities.IO { }
namespace EvraRen.Utilities.Threading { }
namespace DigitalImageCorrelation.Geometry { }
namespace DigitalImageCorrelation.Primitives { }
namespace SharedCvTypes.Geometry { }
namespace Domain.Utilities.CircularBuffer { }
namespace Globalization { }
namespace Utilities.Ext { }
