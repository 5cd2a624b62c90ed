// Namespaces that 023's files import with a using line but that hold no type. A namespace with no
// type in it does not reach other assemblies, so it is declared here; this only makes the using
// lines valid.
namespace EvraRen.Presenter.UiServices { }
namespace EvraRen.Presenter.Base.Reporting { }
namespace EvraRen.Presenter.Base.Services.TestWorkflow { }
namespace EvraRen.Presenter.Base.StorageHelpers { }
namespace EvraRen.Utilities.DomainExtensions { }
namespace EvraRen.Domain.Exceptions { }
namespace EvraRen.Domain.Repository.Frames { }
namespace EvraRen.Domain.Repository.Cameras { }
namespace EvraRen.Domain.Scenes.Cameras { }
namespace EvraRen.Domain.Workflow.HwDevices { }
namespace EvraRen.Domain.Utilities.MovementKinematics { }
namespace EvraRen.Domain.DataTypes.Cameras { }
namespace EvraRen.Domain.DataTypes.Units { }
