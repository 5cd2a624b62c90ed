using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.IO;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.Testers;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base.Panels;
using EvraRen.Presenter.Base.Services.IO;
using EvraRen.Utilities.InputOutputHelper;
using NUnit.Framework;

namespace EvraRen.Tests.PresenterBase
{
    /// <summary>
    /// The IO services of ApplicationUiServices, added and started as the IO services panel does:
    /// the text output and the API service listen on 127.0.0.1, the analog outputs reach 007's
    /// MCC and Advantech outputs, whose stand-ins find no board.
    /// </summary>
    [TestFixture]
    [Apartment(ApartmentState.STA)]
    public class IOServicesTests
    {
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static InternetProtocolParameters Loopback(int port)
        {
            return new InternetProtocolParameters { ServerAddress = "127.0.0.1", PortNumber = port };
        }

        /// <summary>A peer on 127.0.0.1 reading the service's lines.</summary>
        private sealed class Peer : IDisposable
        {
            private readonly TcpClient _client = new TcpClient();
            private readonly StreamReader _reader;

            public Peer(int port)
            {
                _client.Connect(IPAddress.Loopback, port);
                _client.ReceiveTimeout = 20000;
                _reader = new StreamReader(_client.GetStream(), Encoding.ASCII);
            }

            public string ReadLine()
            {
                return _reader.ReadLine();
            }

            public void Send(string line)
            {
                var bytes = Encoding.ASCII.GetBytes(line + "\r\n");
                _client.GetStream().Write(bytes, 0, bytes.Length);
            }

            public void Dispose()
            {
                _client.Close();
            }
        }

        /// <summary>
        /// Whether the text output's TCP server has taken its client: it takes the connection on
        /// its listening thread, and what it sends before goes nowhere.
        /// </summary>
        private static bool HasTakenClient(IService service)
        {
            var channel = typeof(DigitalOutputService).GetField("_communicationChannel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service);
            return typeof(TcpWrapper).GetField("_stream", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(channel) != null;
        }

        [Test]
        public void TextOutputSendsEachComputedLineApiAnswersAndOutputsWithoutBoardReportTheirError()
        {
            const int Frames = 3;
            using (var env = new UiEnvironment())
            {
                env.ImportSpeckleProject(Frames, 120, 96, 1.5);
                var storage = env.Project.ProjectStorage;
                storage.SceneStorages.Single().CameraStorages[0].ReferenceData
                    .AddPrimitive(ReferencePrimitiveBase.Create(PrimitiveType.PointProbe, new DoublePoint(50, 45)));
                var panel = new ServicesPanelTestView();
                var locator = env.CreateLocator(panel);
                var services = locator.CreatePresenter<IOServicesPanelPresenter>();
                locator.InitializePresentersIfNotInitialized();

                // The text output: each computed frame's values, one line each, to the peer.
                var textPort = FreePort();
                services.Value.AddAndStartNewService(new DigitalOutputServiceParameters { ConnectionParameters = Loopback(textPort) });
                IService text = env.Services.IOServiceManager.Services.Last();
                Assert.AreEqual(ServiceState.Running, text.ServiceState);
                // The panel's choice of values: all of them.
                var outputValues = (GenericServiceValues)UiEnvironment.ComputationSettings.IOServiceOutputValuesStorage.GetOutputValues(text.Id);
                outputValues.SendAll = true;
                using (var peer = new Peer(textPort))
                {
                    Assert.IsTrue(SpinWait.SpinUntil(() => HasTakenClient(text), 20000), "the text output took the peer");
                    var states = new BlockingCollection<DomainTestState>();
                    env.Project.TestManager.TestStateChanged += (s, e) => states.Add(e.TestState);
                    Assert.IsTrue(env.Project.TestManager.StartRecomputation(true));
                    DomainTestState state;
                    do
                    {
                        Assert.IsTrue(states.TryTake(out state, 60000), "recomputation did not stop within 60 s");
                    } while (state != DomainTestState.RecomputeStopped);

                    for (var n = 0; n < Frames; n++)
                    {
                        var expected = string.Join("|", storage.GetGraphData(n).GetAllEnabledGraphDataUnits()
                            .Select(unit => unit.DataValue.HasValue ? unit.DataValue.Value.ToString("F4", System.Globalization.CultureInfo.InvariantCulture) : ""));
                        var line = peer.ReadLine();
                        Assert.AreEqual(expected, line, "the line of frame " + n);
                    }
                }
                Assert.AreEqual(Frames, text.GetAndResetDataCounter());

                // The API service answers the peer's requests.
                var apiPort = FreePort();
                services.Value.AddAndStartNewService(new ApiServiceParameters { ConnectionParameters = Loopback(apiPort) });
                Assert.IsTrue(services.Value.IsApiServiceAlreadyPresent);
                var projects = Path.Combine(env.Domain.Folder, "projects");
                Directory.CreateDirectory(projects);
                File.WriteAllText(Path.Combine(projects, "plate.mpr"), "");
                File.WriteAllText(Path.Combine(projects, "notes.txt"), "");
                using (var peer = new Peer(apiPort))
                {
                    peer.Send("LISTPROJECTS " + projects);
                    Assert.AreEqual("plate.mpr", peer.ReadLine());
                    Assert.AreEqual("OK", peer.ReadLine());
                    peer.Send("GETVALS");
                    Assert.AreEqual("INVALID", peer.ReadLine(), "no test is running");
                    peer.Send("HELLO");
                    Assert.AreEqual("UNKNOWN", peer.ReadLine());
                }

                // Analog outputs with no board: the service reports its error, the caller goes on.
                var invalidations = panel.Invalidations;
                foreach (var device in new[] { AnalogOutputDevice.Mcc, AnalogOutputDevice.Advantech })
                {
                    services.Value.AddAndStartNewService(new AnalogOutputServiceParameters { AnalogOutputDevice = device });
                    IService analog = env.Services.IOServiceManager.Services.Last();
                    Assert.AreEqual(ServiceState.Error, analog.ServiceState, device.ToString());
                    Assert.IsNotEmpty(analog.ErrorMessage);
                    Assert.IsFalse(analog.IsRunning);
                    Assert.IsFalse(services.Value.CanCalibrateOutput(analog));
                }
                Assert.Greater(panel.Invalidations, invalidations, "the panel is told of the state changes");
                Assert.AreEqual(4, env.Services.IOServiceManager.Services.Count);
            }
        }
    }
}
