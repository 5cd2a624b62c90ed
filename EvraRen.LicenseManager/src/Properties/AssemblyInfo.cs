using System.Runtime.CompilerServices;

// The tests build licenses in memory through the internal members; nothing shipped does.
[assembly: InternalsVisibleTo("EvraRen.Tests")]
