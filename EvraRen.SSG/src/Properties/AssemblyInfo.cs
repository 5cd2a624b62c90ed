using System.Reflection;
using System.Runtime.CompilerServices;

// The first commit's tests (Hw/Tests) were compiled inside this assembly; tests/EvraRen.Tests compiles them now.
[assembly: InternalsVisibleTo("EvraRen.Tests")]
// The program's version, as the launcher's (the main window's title).
[assembly: AssemblyVersion("1.0.0.0")]
