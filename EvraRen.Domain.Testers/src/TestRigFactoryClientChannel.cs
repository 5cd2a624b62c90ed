/*
 * Client side of the named-pipe WCF services that host the test rigs. A factory channel is opened
 * on first use and asked to create the rig chosen in TestRigParameters. A duplex channel to that
 * rig's own service address is then returned, with the caller's callback object attached. Creation
 * failures become a null result plus an entry in the DeferredErrorLogger, and Dispose tells the
 * factory service to shut down.
 */
namespace EvraRen.Domain.Testers
{
    using System;
    using System.Reflection;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    using log4net;

    using EvraRen.Domain.DataTypes.Settings;
    using EvraRen.Utilities;

    using Properties;

    internal sealed class TestRigFactoryClientChannel : IDisposable
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // Made at the first call, so that a channel Mono cannot make fails in that call.
        private readonly Lazy<ITestRigFactory> _testRigFactoryChannel = new Lazy<ITestRigFactory>(CreateTestRigFactoryChannel);

        /// <summary>
        /// Every use goes through the Lazy: if creating the channel throws, a Lazy&lt;T&gt; built
        /// from a factory method caches that exception and rethrows it on each later access.
        /// </summary>
        private ITestRigFactory _testRigFactory => _testRigFactoryChannel.Value;

        public void Dispose()
        {
            // If the factory was never used, this call first creates the channel and can throw the
            // CommunicationException produced below; TestRigManager catches that type around this
            // call.
            _testRigFactory.Shutdown();
        }

        private static ITestRigFactory CreateTestRigFactoryChannel()
        {
            var address = new EndpointAddress(new Uri(ServiceAddresses.TestRigFactoryServiceAddress));

            // Uses the same binding as the rig channels: a named pipe without transport security.
            var channelFactory = new ChannelFactory<ITestRigFactory>(new NetNamedPipeBinding(NetNamedPipeSecurityMode.None), address);

            try
            {
                return channelFactory.CreateChannel();
            }
            catch (InvalidOperationException ex)
            {
                // Mono 6.8 makes no net.pipe client channel (README, "Left out"): the callers meet
                // it as the communication failure it is.
                throw new CommunicationException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Returns the rig client, or null instead of throwing when creation fails. A TestRigFault
        /// fault adds the service's localized message, and any other exception adds the generic
        /// testRigInitFailed text; both are also logged. Subscribe is called before returning, so a
        /// rig that fails to subscribe counts as not created.
        /// </summary>
        public ITestRig TryCreateTestRigWithCallback(TestRigParameters testRigParameters, TensoampChannelConfigs tensoampChannelConfigs, ITestRigCallback callbackObject, DeferredErrorLogger encounteredErrors)
        {
            ITestRig testRigOrNull = null;
            try
            {
                _log.Info("Creating input ITestRig device...");
                testRigOrNull = CreateTestRigClient(testRigParameters, tensoampChannelConfigs, callbackObject);
                testRigOrNull.Subscribe();

                _log.Info("Input ITestRig device created.");
            }
            catch (FaultException<TestRigFault> ex)
            {
                testRigOrNull = null;
                encounteredErrors.Add(ex.Detail.LocalizedMessage);
                _log.Error(ex.Message, ex);
            }
            catch (Exception ex)
            {
                testRigOrNull = null;
                encounteredErrors.Add(Strings.testRigInitFailed);
                _log.Error("Failed to create input ITestRig device!", ex);
            }

            return testRigOrNull;
        }

        private ITestRig CreateTestRigClient(TestRigParameters pars, TensoampChannelConfigs tensoampChannelConfigs, ITestRigCallback callbackObject)
        {
            // A single InstanceContext wraps the callback object, so calls from the rig service
            // arrive on that object.
            var instanceContext = new InstanceContext(callbackObject);

            // Each case first has the factory build the rig inside the service process with that
            // rig's parameters, then opens a channel to the rig's address. The contract type
            // decides what callers can do; for example, DoliEdc returns an IControllableTestRig,
            // which TestRigManager's start and stop commands require.
            switch(pars.ActiveTestRig)
            {
                case TestRigType.None:
                    // None is caught by the general catch above and reported as testRigInitFailed.
                    throw new InvalidOperationException("None test rig cannot be created as a WCF channel.");
                case TestRigType.DoliEdc:
                    _testRigFactory.CreateEdcTestRig(pars.DoliEdcParameters, EvraRen.LicenseManager.RegistrationManager.Instance.CurrentMapper.ProductName);
                    return CreateTestRigDuplexChannel<IControllableTestRig>(ServiceAddresses.DoliEdcServiceAddress, instanceContext);
                case TestRigType.TalraraECU:
                    _testRigFactory.CreateTalraraECUTestRig(pars.DigitalInputComPortParameters, pars.SamplingRateHz);
                    return CreateTestRigDuplexChannel<IComPortControllableTestRig>(ServiceAddresses.TalraraECUServiceAddress, instanceContext);
                case TestRigType.DigitalInput:
                    _testRigFactory.CreateDigitalInput(pars.DigitalInputComPortParameters);
                    return CreateTestRigDuplexChannel<ITestRig>(ServiceAddresses.DigitalInputServiceAddress, instanceContext);
                case TestRigType.MccAnalogInput:
                    _testRigFactory.CreateMccAnalogInput(pars.AnalogInputParameters);
                    return CreateTestRigDuplexChannel<ITestRig>(ServiceAddresses.MccAnalogInputServiceAddress, instanceContext);
                case TestRigType.AdvantechAnalogInput:
                    _testRigFactory.CreateAdvantechAnalogInput(pars.AnalogInputParameters);
                    return CreateTestRigDuplexChannel<ITestRig>(ServiceAddresses.AdvantechAnalogInputServiceAddress, instanceContext);
                case TestRigType.TensoampAnalogInput:
                    _testRigFactory.CreateTensoampAnalogInput(pars.DigitalInputComPortParameters, pars.AnalogInputParameters, pars.SamplingRateHz);
                    return CreateTestRigDuplexChannel<ITestRig>(ServiceAddresses.TensoampAnalogInputServiceAddress, instanceContext);
                case TestRigType.TensoampAnalogBridgeInput:
                    _testRigFactory.CreateTensoampAnalogBridge(pars.DigitalInputComPortParameters, pars.AnalogInputParameters, pars.SamplingRateHz, tensoampChannelConfigs);
                    return CreateTestRigDuplexChannel<IAnalogBridgeTestRig>(ServiceAddresses.TensoampAnalogBridgeInputServiceAddress, instanceContext);
                default:
                    throw new NotSupportedException("TestRig type is not supported.");
            }
        }

        /// <summary>
        /// Creates a new DuplexChannelFactory for each rig; the callback instance receives the
        /// service's callback calls over the same pipe.
        /// </summary>
        private static T CreateTestRigDuplexChannel<T>(string addressStr, InstanceContext callbackInstance)
        {
            var address = new EndpointAddress(new Uri(addressStr));

            var binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);

            var channelFactory = new DuplexChannelFactory<T>(callbackInstance, binding, address);

            return channelFactory.CreateChannel();
        }
    }
}
