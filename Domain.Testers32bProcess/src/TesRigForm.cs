namespace EvraRen.Domain.Testers
{
    #region using directives

    using System;
    using System.Windows.Forms;

    #endregion

    /// <summary>
    /// The hidden form of the test-rig process; Program makes it and runs the message loop. It
    /// hosts the test-rig factory service, then writes the start-up token on standard output, which
    /// the main process waits for. Service calls are dispatched to this form's thread through the
    /// message loop, and the loop ends when the factory is told to shut down.
    /// </summary>
    public class TesRigForm : Form
    {
        private readonly TestRigFactoryService _factoryService;

        public TesRigForm()
        {
            // The handle is made now, as the form is never shown, so Shutdown can post to it.
            CreateHandle();

            _factoryService = new TestRigFactoryService(RequestExit);
            _factoryService.Open();

            Console.WriteLine(ServiceAddresses.ServiceInitializationConfirmationToken);
            Console.Out.Flush();
        }

        /// <summary>
        /// Posted, so the reply to Shutdown leaves before the hosts close and the loop ends.
        /// </summary>
        private void RequestExit()
        {
            BeginInvoke(new Action(() =>
            {
                _factoryService.Dispose();
                Application.Exit();
            }));
        }
    }
}
