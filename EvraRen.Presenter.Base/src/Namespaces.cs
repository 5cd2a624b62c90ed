// Namespaces that 024's files import with a using line but that hold no type. A namespace with no
// type in it does not reach other assemblies, so it is declared here; this only makes the using
// line valid.
namespace EvraRen.Utilities.DomainTools.Multithreading { }
