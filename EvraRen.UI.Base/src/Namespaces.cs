// Namespaces that 030's files import with a using line but that hold no type (here or in the
// assembly their prefix names). A namespace with no type in it does not reach other assemblies,
// so they are declared here; these declarations only make the using lines valid.
namespace EvraRen.Domain.DataTypes.SerializableData { }
namespace EvraRen.Domain.DataTypes.ColorScale { }
namespace EvraRen.Domain.TesterTypes { }
namespace OpenGLCanvas2DProps.Rendering { }
namespace EvraRen.UI.Base.Services.GeneralServices { }
