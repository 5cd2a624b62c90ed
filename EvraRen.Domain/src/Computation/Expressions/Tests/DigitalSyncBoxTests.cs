/*
 * Declares an NUnit test fixture holding a single test method.
 */
using NUnit.Framework;

namespace EvraRen.Domain.Computation.Expressions.Tests
{
	[TestFixture]
	public class DigitalSyncBoxTests
	{
		[Test]
		public void ExpressionParserParsesCorrectly()
		{
		}
	}
}
