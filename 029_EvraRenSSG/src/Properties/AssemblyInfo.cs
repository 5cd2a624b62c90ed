using System.Runtime.CompilerServices;

// The first commit's tests (Hw/Tests) were compiled inside this assembly; tests/EvraRen.Tests compiles them now.
[assembly: InternalsVisibleTo("EvraRen.Tests")]
