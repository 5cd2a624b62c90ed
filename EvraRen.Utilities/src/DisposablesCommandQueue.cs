using System;
using System.Windows.Input;
using EvraRen.Utilities.Contracts;


namespace EvraRen.Utilities
{
    /// <summary>
    /// The class purpose is to decorate a command queue with disposing responsibility on its elements. 
    /// It overrides the post-execution virtual method of the parent class so that each command is disposed (if it implements IDisposable interface) after it has been processed or discarded.
    /// </summary>
    public class DisposablesCommandQueue<T> : CommandQueue
        where T : ICommand, IDisposable
    {
        public DisposablesCommandQueue(IHeartBeatProvider beatProvider, ThreadAccessCheckerMode mode)
            : base(beatProvider, mode) {}
        
        /// <summary>
        /// Called for executed and discarded commands alike, so every command that was enqueued
        /// gets disposed exactly once here.
        /// </summary>
        protected override void ProcessCommandAfterExecution(ICommand command)
        {
            TryDispose(command);
        }


        private static void TryDispose(ICommand command)
        {
            IDisposable disposable = command as IDisposable;

            // The type constraint already requires IDisposable, but the base passes ICommand, so
            // the cast is still needed.
            if (disposable != null) disposable.Dispose();
        }
    }
}
