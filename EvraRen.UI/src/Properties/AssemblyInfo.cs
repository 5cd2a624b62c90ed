using System.Reflection;

// The program's version, as the launcher's (About, the log's session line, the examples' version; 014 checks the licence against the launcher's).
[assembly: AssemblyVersion("1.0.0.0")]
