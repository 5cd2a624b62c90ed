/*
 * Base class for test rig services. It keeps a list of WCF callback channels and pushes events to
 * them. Clients register through Subscribe during a service call. The protected On... methods send
 * each event to every registered client through InvokeCallback, which drops any client whose
 * callback throws.
 */
namespace EvraRen.Domain.Testers
{
    #region using directives

    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using Properties;
    using Utilities;

    #endregion

    public abstract class TestRigBase : SingleDisposeObject
    {
        protected readonly List<ITestRigCallback> _subscribers = new List<ITestRigCallback>();

        protected TestRigBase()
        {
        }

        public void Subscribe()
        {
            try
            {
                // OperationContext.Current exists only inside a WCF operation, so a client must
                // call Subscribe itself. Any failure here reaches the client as a TestRigFault.
                _subscribers.Add(OperationContext.Current.GetCallbackChannel<ITestRigCallback>());
            }
            catch (Exception ex)
            {
                throw new FaultException<TestRigFault>(
                    new TestRigFault(TestersStrings.CallbackRegistrationFailed), ex.ToString());
            }
        }

        protected virtual void OnTestFinished()
        {
            InvokeCallback(subscriber => subscriber.OnTestFinished());
        }

        protected void OnTestButtonPressed()
        {
            InvokeCallback(subscriber => subscriber.OnTestStartButtonPressed());
        }

        protected void OnLocalizedUserMessage(string msg)
        {
            InvokeCallback(subscriber => subscriber.OnLocalizedUserMessage(msg));
        }

        protected void OnLogMessage(string msg)
        {
            InvokeCallback(subscriber => subscriber.OnLogMessage(msg));
        }

        private void InvokeCallback(Action<ITestRigCallback> action)
        {
            // Failed subscribers are collected and removed after the loop, because removing items
            // from _subscribers while enumerating it would throw. A failing callback is logged and
            // does not stop delivery to the other subscribers.
            List<ITestRigCallback> subscribersWithIssues = new List<ITestRigCallback>();
            foreach (var subscriber in _subscribers)
            {
                try
                {
                    action(subscriber);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("Callback invocation failed! " + ex);
                    subscribersWithIssues.Add(subscriber);
                }
            }
            foreach (var subscriber in subscribersWithIssues)
                _subscribers.Remove(subscriber);
        }
    }
}
