using System.Reflection;

// The licence is bound to the program's major and minor version (014: license_v1_0.mrt).
[assembly: AssemblyTitle("EvraRen")]
[assembly: AssemblyProduct("EvraRen")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
