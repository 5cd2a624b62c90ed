/*
 * Runs each test case in turn and writes its header, its expected-result message and its
 * calculated-result message to a text writer, with subclasses supplying the count and both
 * messages. The two messages are only written side by side, never compared.
 */
using System;
using System.IO;
using EvraRen.Domain.DataTypes.Geometry;

namespace EvraRen.Domain.Computation.Regression.CodeValidation
{
    public abstract class CodeValidator
    {
        protected abstract int TestCases { get; }
        protected abstract string GetExpectedResultMessage(int testCaseId);
        protected abstract string CalculateActualResultMessage(int testCaseId);

        public void Validate(TextWriter validationProcessWriter)
        {
            if (validationProcessWriter == null) throw new ArgumentNullException("validationProcessWriter");

            for (int n = 0; n < TestCases; ++n)
            {
                validationProcessWriter.WriteLine("============================TEST CASE {0}============================", n);
                // An exception from either message method is written as a FAILED line with the
                // exception text, so one failure stops neither the other message nor later cases.
                try
                {
                    validationProcessWriter.WriteLine("EXPECTED: " + GetExpectedResultMessage(n));
                }
                catch (Exception e)
                {
                    validationProcessWriter.WriteLine("FAILED: GetExpectedResultMessage failed with message: " + e);
                }
                // Flushing after each message keeps the output already written visible even if a
                // later step hangs or ends the process.
                validationProcessWriter.Flush();
                try
                {
                    validationProcessWriter.WriteLine("CALCULATED: " + CalculateActualResultMessage(n));
                }
                catch (Exception e)
                {
                    validationProcessWriter.WriteLine("FAILED: CalculateActualResultMessage failed with message: " + e);
                }
                validationProcessWriter.Flush();
            }
        }
    }
}
