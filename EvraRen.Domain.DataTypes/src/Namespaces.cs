// Namespaces that 005's files import with a using line but whose types live elsewhere (or are
// gone). A namespace with no type in it does not reach other assemblies, so the EvraRen.Utilities
// ones are declared here as well; these declarations only make the using lines valid.
namespace EvraRen.Domain.DataTypes.Session { }
namespace EvraRen.Domain.DataTypes.XmlIO { }
namespace EvraRen.Domain.DataTypes.TesterSide.Scanning { }
namespace EvraRen.Domain.DataTypes.PotApplication { }
namespace EvraRen.Domain.DataTypes.ImageRenderingSource { }
namespace EvraRen.Utilities.Geometry { }
namespace EvraRen.Utilities.Windows { }
namespace EvraRen.Utilities.Disposables { }
namespace EvraRen.Utilities.DomainTools.DataModel { }
