// Namespaces that other parts import with a using line. Their types live in EvraRen.Utilities
// and its DomainTools and InputOutputHelper namespaces; these declarations only make the using
// lines valid.
namespace EvraRen.Utilities.Cameras { }
namespace EvraRen.Utilities.DataAcquisition { }
namespace EvraRen.Utilities.DataAcquisition.Analog { }
namespace EvraRen.Utilities.Disposables { }
namespace EvraRen.Utilities.DomainExtensions { }
namespace EvraRen.Utilities.DomainTools.DataModel { }
namespace EvraRen.Utilities.DomainTools.Multithreading { }
namespace EvraRen.Utilities.ExtensionMethods { }
namespace EvraRen.Utilities.Extensions { }
namespace EvraRen.Utilities.FuzzyDataSeries { }
namespace EvraRen.Utilities.Geometry { }
namespace EvraRen.Utilities.IO { }
namespace EvraRen.Utilities.Threading { }
namespace EvraRen.Utilities.Windows { }
