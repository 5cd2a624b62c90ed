/*
 * Starts an executable without a window and waits until it prints an agreed line on standard
 * output, taking that line as the sign it is ready. TryCreate builds the process and has
 * StartAndWaitForInitialization start it and poll a volatile flag, which the output handler sets
 * from another thread. On failure the process is killed if still running, disposed, and null is
 * returned. The flag belongs to the instance and is reset at the start of each wait.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace EvraRen.Utilities
{
    public class ProcessCreatorWithAcknowledgement
    {
        private readonly string _ackString;
        private volatile bool _processInitialized;

        public ProcessCreatorWithAcknowledgement(string ackString)
        {
            if (string.IsNullOrWhiteSpace(ackString))
                throw new ArgumentException("Acknowledgement string cannot be empty");
            _ackString = ackString;
        }

        /// <returns>A new process object. <c>null</c> if process was not created successfully.</returns>
        public Process TryCreate(string exeFilename)
        {
            if (string.IsNullOrWhiteSpace(exeFilename))
                throw new ArgumentException("Process filename cannot be empty.");

            Process process = CreateIdleProcess(exeFilename);

            bool processInitialized = StartAndWaitForInitialization(process);

            if (!processInitialized)
            {
                // The process can exit between the HasExited check and Kill, and Kill then throws
                // InvalidOperationException.
                try
                {
                    if (!process.HasExited)
                        process.Kill();
                }
                catch (InvalidOperationException)
                {
                    // The process has already exited.
                }
                process.Dispose();
                return null;
            }
            return process;
        }

        private static Process CreateIdleProcess(string exeFilename)
        {
            return new Process
                   {
                    StartInfo =
                        {
                            CreateNoWindow = true,
                            FileName = exeFilename,
                            //The two lines below are required for the process to write standard output/error
                            RedirectStandardOutput = true,
                            RedirectStandardError = true,
                            UseShellExecute = false
                        }
                   };
        }

        private bool StartAndWaitForInitialization(Process process)
        {
            bool processInitialized = true;
            _processInitialized = false;

            process.OutputDataReceived += StartTestRigProcess_OutputDataReceived;

            process.Start();
            // Output lines arrive asynchronously through OutputDataReceived. Standard error is
            // read too so its pipe is drained, though no handler inspects its lines.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            DateTime startTime = DateTime.Now;
            while (!_processInitialized)
            {
                // Polls every 100 ms and gives up once the process has exited or about ten seconds
                // have passed without the acknowledgement.
                if (!process.HasExited && (DateTime.Now - startTime).Seconds < 10)
                {
                    Thread.Sleep(100);
                    continue;
                }
                processInitialized = false;
                break;
            }

            // Detaching the handler stops later output lines from touching the flag.
            process.OutputDataReceived -= StartTestRigProcess_OutputDataReceived;

            return processInitialized;
        }

        private void StartTestRigProcess_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Only an exact, case-sensitive match of a whole line counts. The null sent at end of
            // stream never matches.
            if (e.Data == _ackString)
            {
                _processInitialized = true;
            }
        }
    }
}
