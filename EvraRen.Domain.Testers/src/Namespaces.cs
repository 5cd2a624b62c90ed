// NullTestRig.cs imports this namespace, which no part declares and which holds nothing it uses;
// the declaration only makes its using line valid.
namespace EvraRen.Domain.DataTypes.General { }
