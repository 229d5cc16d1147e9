using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using SyreLor;
using Xunit;

// the wrappers and the stand-in keep static state
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SyreLor.Tests
{
    /// <summary>
    /// Does the host's part for the wrapper, as the demos do: init with a status callback that records the messages,
    /// connections to the stand-in's simulated sensors on this machine, all disconnected again after each test.
    /// </summary>
    public abstract class WrapperTest : IDisposable
    {
        public record Msg(int SensorId, int Type, int Data1, int Data2, string Text);

        protected const string Name = "Sensor0", Ip = "127.0.0.1";
        protected const ushort Port = 40;
        protected static readonly string Resources = Path.Combine(AppContext.BaseDirectory, "resources", "sr_api_csharp_demo");
        protected static readonly string LiveImagePar = Path.Combine(Resources, "Parameter", "SR700_LiveImage.par");
        protected static readonly string FixedModePar = Path.Combine(Resources, "Parameter", "SR700_3DFixedMode.par");
        protected static readonly string Lut = Path.Combine(Resources, "Calibration", "SRN_00-00-810.lut");

        // connectSensor as the test assembly is loaded, before any init
        internal static int ConnectBeforeInit;

        /// <summary>
        /// Runs as the assembly loads, so this connect precedes every test's init.
        /// </summary>
        [ModuleInitializer]
        internal static void ConnectFirst()
        {
            ConnectBeforeInit = DRAVANIA.connectSensor("early", Ip, Port);
        }

        private static readonly List<Msg> messages = new List<Msg>();
        /// <summary>
        /// One static delegate, referenced for the whole run, is passed to every init.
        /// </summary>
        private static readonly DRAVANIA.StatusCB statusCB = (id, type, d1, d2, text) =>
        {
            lock (messages) messages.Add(new Msg(id, type, d1, d2, text));
            return 0;
        };
        private readonly List<string> connected = new List<string>();

        protected WrapperTest()
        {
            // Cleared before init, so each test sees its own init message and nothing from earlier
            // tests.
            lock (messages) messages.Clear();
            Assert.Equal(0, DRAVANIA.init(statusCB));
        }

        protected static Msg[] Messages()
        {
            // Returns a copy under the lock, since the callback may add messages while a test
            // enumerates.
            lock (messages) return messages.ToArray();
        }

        protected int Connect(string name = Name)
        {
            // Recorded before connecting, so Dispose also receives names whose connect fails.
            connected.Add(name);
            return DRAVANIA.connectSensor(name, Ip, Port);
        }

        public void Dispose()
        {
            foreach (string name in connected)
            {
                // Results are ignored because failed or already disconnected names are passed too.
                DRAVANIA.disconnectSensor(name);
            }
        }

        protected static void WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                // Fails the test after 5 s instead of hanging.
                Assert.True(watch.ElapsedMilliseconds < 5000, "timed out");
                Thread.Sleep(10);
            }
        }

        // parameters from a file, sent, then the imager window set as the demos do after sending
        protected static void SendPars(int id, string parFile, int packetSize, int profiles, int startX, int startY, int width, int height)
        {
            Assert.Equal(0, DRAVANIA.readCamParsFromFile(parFile));
            Assert.Equal(0, DRAVANIA.SetParamProfile(id, packetSize, profiles));
            Assert.Equal(0, DRAVANIA.sendParsToCam(id));
            Assert.Equal(0, DRAVANIA.setImager(id, startX, startY, width, height, 0, 0));
        }
    }
}
