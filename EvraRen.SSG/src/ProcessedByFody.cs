/*
 * Marker class in the global namespace holding two version strings as constants, excluded from
 * code coverage.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

[ExcludeFromCodeCoverage]
[CompilerGenerated]
// ReSharper disable once CheckNamespace
class ProcessedByFody
{
    internal const string FodyVersion = "2.0.0";
    internal const string Costura = "1.6.2.0";
}
