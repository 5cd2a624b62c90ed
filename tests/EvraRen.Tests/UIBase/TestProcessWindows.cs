using System;
using NUnit.Framework;

/// <summary>
/// Before any test: the tests' windows take their keys without an X input method under Mono, as
/// the launcher sets it for the program. The tests show windows from threads of their own (STA
/// fixtures, job tests, background dialogs) and Mono's input method code crashes the test host in
/// XFilterEvent then; the run ends early with the tests left unrun.
/// </summary>
[SetUpFixture]
public class TestProcessWindows
{
	[OneTimeSetUp]
	public void WithoutInputMethod()
	{
		if (Type.GetType("Mono.Runtime") != null && Environment.GetEnvironmentVariable("MONO_WINFORMS_XIM_STYLE") == null)
			Environment.SetEnvironmentVariable("MONO_WINFORMS_XIM_STYLE", "disabled");
	}
}
