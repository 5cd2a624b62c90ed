// Namespaces that 011's files import with a using line but that hold no type (here or in the
// assembly their prefix names). A namespace with no type in it does not reach other assemblies,
// so they are declared here; these declarations only make the using lines valid.
namespace EvraRen.Domain.DataTypes.Export { }
namespace EvraRen.Domain.DataTypes.Projects { }
namespace EvraRen.Domain.TesterTypes { }
namespace EvraRen.Domain.UseCases.SettingsUseCases { }
namespace EvraRen.UI.Controls.OpenGLCanvas { }
namespace EvraRen.UI.Interfaces { }
namespace EvraRen.Utilities.Extensions { }
