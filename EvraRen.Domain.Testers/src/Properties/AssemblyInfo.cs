using System.Runtime.CompilerServices;

// The first commit's RtssNgFormattingTest, compiled in the tests project, calls RtssNg's internal
// formatting methods.
[assembly: InternalsVisibleTo("EvraRen.Tests")]
