using System.Reflection;

// The program's version, as the launcher's (the main window's title; 014 checks the licence against the launcher's).
[assembly: AssemblyVersion("1.0.0.0")]
