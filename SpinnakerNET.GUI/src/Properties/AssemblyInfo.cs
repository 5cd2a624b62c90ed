using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("EvraRen.Tests")]
