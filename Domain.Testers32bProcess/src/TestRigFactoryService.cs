namespace EvraRen.Domain.Testers
{
    #region using directives

    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using EvraRen.Domain.Testers.Properties;
    using EvraRen.Utilities.InputOutputHelper;

    #endregion

    /// <summary>
    /// The test-rig factory service of this process, at ServiceAddresses.TestRigFactoryServiceAddress.
    /// Each Create call builds the rig and hosts it as a singleton duplex service at its own
    /// address, replacing a rig hosted there before. All endpoints use the binding the main process
    /// opens: named pipes without security.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = true, InstanceContextMode = InstanceContextMode.Single)]
    public class TestRigFactoryService : ITestRigFactory, IDisposable
    {
        private readonly Action _shutdownRequested;
        private readonly Dictionary<string, KeyValuePair<ServiceHost, IDisposable>> _testRigHosts =
            new Dictionary<string, KeyValuePair<ServiceHost, IDisposable>>();
        private ServiceHost _factoryHost;

        public TestRigFactoryService(Action shutdownRequested)
        {
            _shutdownRequested = shutdownRequested;
        }

        public void Open()
        {
            _factoryHost = OpenHost(this, typeof(ITestRigFactory), ServiceAddresses.TestRigFactoryServiceAddress);
        }

        public void CreateEdcTestRig(DoliEdcParameters pars, string productName)
        {
            HostTestRig(typeof(IControllableTestRig), ServiceAddresses.DoliEdcServiceAddress, () => new EdcTestRig(pars, productName));
        }

        public void CreateTalraraECUTestRig(ComDataParameters pars, int samplingRateHz)
        {
            HostTestRig(typeof(IComPortControllableTestRig), ServiceAddresses.TalraraECUServiceAddress, () => new TalraraECUTestRig(pars, samplingRateHz));
        }

        public void CreateDigitalInput(ComDataParameters pars)
        {
            HostTestRig(typeof(ITestRig), ServiceAddresses.DigitalInputServiceAddress, () => new DigitalInput(pars));
        }

        public void CreateMccAnalogInput(AnalogInputParameters pars)
        {
            HostTestRig(typeof(ITestRig), ServiceAddresses.MccAnalogInputServiceAddress, () => new MccAnalogInput(pars));
        }

        public void CreateAdvantechAnalogInput(AnalogInputParameters pars)
        {
            HostTestRig(typeof(ITestRig), ServiceAddresses.AdvantechAnalogInputServiceAddress, () => new AdvantechAnalogInput(pars));
        }

        public void CreateTensoampAnalogInput(ComDataParameters connectionPars, AnalogInputParameters inputPars, int samplingRateHz)
        {
            HostTestRig(typeof(ITestRig), ServiceAddresses.TensoampAnalogInputServiceAddress,
                () => new TensoampAnalogInput(connectionPars, inputPars, samplingRateHz));
        }

        public void CreateTensoampAnalogBridge(ComDataParameters connectionPars, AnalogInputParameters inputPars, int samplingRateHz, TensoampChannelConfigs configs)
        {
            HostTestRig(typeof(IAnalogBridgeTestRig), ServiceAddresses.TensoampAnalogBridgeInputServiceAddress,
                () => new TensoampAnalogBrigeInput(connectionPars, inputPars, samplingRateHz, configs));
        }

        /// <summary>
        /// Inside a service call the process ends only once the reply has left.
        /// </summary>
        public void Shutdown()
        {
            var context = OperationContext.Current;
            if (context != null)
                context.OperationCompleted += (sender, e) => _shutdownRequested();
            else
                _shutdownRequested();
        }

        /// <summary>
        /// Closes every rig host, disposes the rigs, then the factory host.
        /// </summary>
        public void Dispose()
        {
            foreach (var address in new List<string>(_testRigHosts.Keys))
                CloseTestRig(address);
            if (_factoryHost != null)
            {
                CloseHost(_factoryHost);
                _factoryHost = null;
            }
        }

        /// <summary>
        /// A rig that fails to build reaches the caller as a TestRigFault: its own fault, or one
        /// made from any other exception.
        /// </summary>
        private void HostTestRig(Type contract, string address, Func<IDisposable> createTestRig)
        {
            CloseTestRig(address);
            IDisposable testRig;
            try
            {
                testRig = createTestRig();
            }
            catch (FaultException<TestRigFault>)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new FaultException<TestRigFault>(new TestRigFault(TesterTypes.initFailed + " " + ex.Message), ex.ToString());
            }

            try
            {
                _testRigHosts[address] = new KeyValuePair<ServiceHost, IDisposable>(OpenHost(testRig, contract, address), testRig);
            }
            catch
            {
                testRig.Dispose();
                throw;
            }
        }

        private void CloseTestRig(string address)
        {
            KeyValuePair<ServiceHost, IDisposable> hosted;
            if (!_testRigHosts.TryGetValue(address, out hosted))
                return;
            _testRigHosts.Remove(address);
            CloseHost(hosted.Key);
            hosted.Value.Dispose();
        }

        /// <summary>
        /// Closed, as Mono's listener thread can fail on an aborted host's disposed handle and end the
        /// process; aborted when a caller's open session keeps Close waiting.
        /// </summary>
        private static void CloseHost(ServiceHost host)
        {
            try
            {
                host.Close(TimeSpan.FromSeconds(1));
            }
            catch (TimeoutException)
            {
                host.Abort();
            }
        }

        private static ServiceHost OpenHost(object singletonService, Type contract, string address)
        {
            var host = new ServiceHost(singletonService, new Uri(address));
            host.AddServiceEndpoint(contract, new NetNamedPipeBinding(NetNamedPipeSecurityMode.None), string.Empty);
            host.Open();
            return host;
        }
    }
}
