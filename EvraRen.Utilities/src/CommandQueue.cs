using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Input;
using EvraRen.Utilities.Contracts;


namespace EvraRen.Utilities
{
    /* This might be a base class for a specific command queue class that decorates this queue with a validity specific behavior, eg. a specialisation for use only with elements being client-provided pieces of data and, on heart beating, setting this data into a matching Model. */
    public class CommandQueue : SingleDisposeThreadObject
    {
        /// <param name="beatProvider">A class that notifies its subscribers about regular intervals.</param>
        public CommandQueue(IHeartBeatProvider beatProvider, ThreadAccessCheckerMode mode)
            : base(mode)
        {
            if (beatProvider == null) throw new ArgumentNullException("beatProvider");

            _beatProvider = beatProvider;

            // This subscription keeps the queue alive while the provider lives. It is removed only
            // in DisposeManagedResources.
            _beatProvider.DomainHeartBeat += BeatProvider_DomainHeartBeat;
        }



        [Conditional("DEBUG")]
        internal void TurnThreadCheckOff() {}

        /* Control is not allowed to pass on unless the command is properly added, whether that command is added successfuly or not depends on the state of the disposable in the check. If attempted to append a command while this object is already disposing the command will not be added, that is, a call to Dispose() can be used to stop an ongoing attempt to append. */
        /// <summary>
        /// Waits for the lock to be available.
        /// This method is intended for use from the client thread, where it is expected to block the clients in as short intervals as possible.
        /// Client needs to be prepared that this method can take arbitrary amount of time to finish (depending on the complexity of the data being converted to a command, which can be influenced by the reflection of the client code, even malicious of such).
        /// </summary>
        public void Append(ICommand command)
        {
            if (command == null) throw new ArgumentNullException();

            lock (_thisLock)
            {
                // Checked inside the lock, so once disposal has drained the queue under the same
                // lock, no later append can slip a command in.
                if (_disposing) return;

                _commands.Enqueue(command);
            }
        }
        /// <returns>Whether the command was added or not.</returns>
        /// <summary>
        /// Try to lock. If the lock is not available the method returns false immediately.
        /// This method is intended for use from the main (GIU) thread, where it is expected to minimize the amount of time spent in the method when the clients are so unfortunate to have locked themselves for a really long time and refuse to do anything about it.
        /// </summary>
        public bool TryAppend(ICommand command)
        {
            if (command == null) throw new ArgumentNullException();

            // Does not wait. A client holding the lock makes this return false instead of blocking
            // the calling thread.
            if (Monitor.TryEnter(_thisLock))
            {
                try
                {
                    // A command rejected here is not enqueued, so it will never reach
                    // ProcessCommandAfterExecution.
                    if (_disposing) return false;

                    _commands.Enqueue(command);

                    return true;
                }
                finally
                {
                    Monitor.Exit(_thisLock);
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Consume on each and every step to prevent a situation when a command was added when Dispose() was processing.
        /// </summary>
        private void BeatProvider_DomainHeartBeat(object sender, HeartBeatEventArgs e)
        {
            // The heartbeat may still fire while unsubscribing races with disposal. This check
            // skips execution once disposal has begun.
            if (_disposing) return;

            ProcessAndDiscardCommands(true);
        }

        /// <summary>
        /// Select the commands. 
        /// If the argument is true, execute the selected commands if possible (in some implementations, it doesn't make sense to execute them), else discard them.
        /// </summary>
        private void ProcessAndDiscardCommands(bool alsoProcessIfPossible)
        {
            // A local snapshot lets commands run outside the lock, so a command that appends to
            // this queue cannot deadlock.
            List<ICommand> processed = new List<ICommand>();

            /* Critical operations only here. Collect the operations first then do processing, not to block client access (this collection can potentially be big). */
            lock (_thisLock)
            {
                while (_commands.Count > 0)
                {
                    processed.Add(_commands.Dequeue());
                }
            }

            /* Manipulate the processed collection in another step, not to block client access. */
            foreach (ICommand command in processed)
            {
                // CanExecute and Execute get null because commands carry their own data.
                if (alsoProcessIfPossible && command.CanExecute(null)) command.Execute(null);

                // Runs for every dequeued command, whether it executed, was refused by CanExecute,
                // or was discarded on dispose.
                ProcessCommandAfterExecution(command);
            }
        }

        /// <summary>
        /// The function is called inside a loop on each command, from the user thread.
        /// By default the base class provides an empty implementation, the function needs not be overriden if there is no additional command processing to be done.
        /// The function needs to finish as quick as possible as it blocks the user thread until it finishes.
        /// </summary>
        protected virtual void ProcessCommandAfterExecution(ICommand command) {}

        
        
        protected override void DisposeManagedResources()
        {
            // The flag is set first, so appends that take the lock after this point are rejected
            // before the final drain.
            _disposing = true;

            _beatProvider.DomainHeartBeat -= BeatProvider_DomainHeartBeat;

            // The final drain passes false, so leftover commands are not executed but still go
            // through the post-processing hook.
            ProcessAndDiscardCommands(false);
        }



        private readonly Queue<ICommand> _commands = new Queue<ICommand>();

        private readonly IHeartBeatProvider _beatProvider;

        private readonly object _thisLock = new object();

        /// <summary>
        /// Volatile because the heartbeat handler reads it without taking the lock.
        /// </summary>
        private volatile bool _disposing;
    }
}
