/*
 * Checks that wrapper calls fail with the expected codes and leave earlier state in place. It
 * covers -1 or -1002 for unknown or unused sensor ids and -1002 for a sixth sensor. It also covers
 * -1017 and -1018 for bad profile sizes, and negative codes for refused connects, out-of-order
 * calls and bad files.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using SyreLor;
using Xunit;
using C = SyreLor.DRAVANIA.Constants;

namespace SyreLor.Tests
{
    /// <summary>
    /// The error paths that the jobs rest on: the wrapper's own, and the stand-in's refusals that the wrapper hands on.
    /// </summary>
    public class ErrorPathTests : WrapperTest
    {
        [Fact]
        public void WrapperOwnErrors()
        {
            string text = "";
            // Before any connection these calls return -1; once id 0 exists, an unused id such as
            // 3 gives -1002 instead, except startSensor, which stays at -1.
            Assert.Equal(-1, DRAVANIA.getConnectionState(0));       // nothing connected
            Assert.Equal(-1, DRAVANIA.getName(0, ref text));
            Assert.Equal(-1, DRAVANIA.startSensor(0));

            int id = Connect();
            Assert.Equal(0, id);
            Assert.Equal(-1002, DRAVANIA.getConnectionState(3));    // not an existing sensor ID
            Assert.Equal(-1002, DRAVANIA.getName(3, ref text));
            Assert.Equal(-1002, DRAVANIA.getCamIndex(-1));
            Assert.Equal(-1, DRAVANIA.startSensor(3));

            Assert.Equal(id, Connect());                              // the same name and address: the same id
            // Ids 1 to 4 follow id 0, so five sensors fit; Connect records Sensor5 too, so
            // disposal disconnects that name even though it was refused.
            Assert.Equal(new[] { 1, 2, 3, 4 }, Enumerable.Range(1, 4).Select(i => Connect("Sensor" + i)));
            Assert.Equal(-1002, Connect("Sensor5"));                  // a sixth sensor

            short[] data = new short[4], profile = new short[4], intensity = new short[4], llt = new short[4];
            int height = 1, width = 0;
            // With data type 1, width 0 gives -1017 while height 0 gives -1018, and so does data
            // type 4 with a valid size.
            Assert.Equal(-1017, DRAVANIA.getProfileComponents(1, ref height, ref width, ref data, ref profile, ref intensity, ref llt));
            width = 4;
            height = 0;
            Assert.Equal(-1018, DRAVANIA.getProfileComponents(1, ref height, ref width, ref data, ref profile, ref intensity, ref llt));
            height = 1;
            Assert.Equal(-1018, DRAVANIA.getProfileComponents(4, ref height, ref width, ref data, ref profile, ref intensity, ref llt));
        }

        [Fact]
        public void StandInRefusalsHandedOn()
        {
            // Set by the module initializer, before init ran.
            Assert.True(ConnectBeforeInit < 0);
            Assert.True(DRAVANIA.connectSensor("Malformed", "127.0.0.300", Port) < 0);
            Assert.True(DRAVANIA.connectSensor("NoPort", Ip, 0) < 0);

            int id = Connect();
            Assert.True(DRAVANIA.sendParsToCam(id) < 0);             // before any parameter file
            Assert.True(DRAVANIA.startSensor(id) < 0);               // before sending
            Assert.Contains(Messages(), m => m.SensorId == id && m.Type == C.MSGTYPE_ERROR && m.Data2 == C.MSGGROUP_STATUS_NOPARAMSLOADED);

            Assert.Equal(0, DRAVANIA.readCamParsFromFile(LiveImagePar));
            Assert.True(DRAVANIA.setImager(id, 1000, 0, 640, 1024, 0, 0) < 0);     // outside 1280 x 1024
            string malformed = Path.GetTempFileName();
            // A copy of the fixed-mode file whose datatype line says 2 instead of 3 is refused.
            File.WriteAllText(malformed, File.ReadAllText(FixedModePar).Replace("datatype = 3", "datatype = 2"));
            Assert.True(DRAVANIA.readCamParsFromFile(malformed) < 0);
            File.Delete(malformed);
            Assert.True(DRAVANIA.readCamParsFromFile(Path.Combine(Resources, "missing.par")) < 0);
            int packetSize = 0, profiles = 0;
            Assert.Equal(0, DRAVANIA.GetParamProfile(id, ref packetSize, ref profiles));
            // Two failed reads left the live image set, with packet size 1 and profiles 0, in
            // place.
            Assert.Equal((1, 0), (packetSize, profiles));             // the live image file's set stays loaded

            // One 16-bit profile value in unmanaged memory, since createWorldData takes a pointer.
            IntPtr profile = Marshal.AllocHGlobal(2);
            Marshal.WriteInt16(profile, 100);
            var world = new DRAVANIA.SR_3DPOINT[1];
            Assert.True(DRAVANIA.createWorldData(id, 0, 1, profile, ref world) < 0);   // no LUT loaded
            Assert.True(DRAVANIA.loadLutFromFile(id, Path.Combine(Resources, "missing.lut")) < 0);
            // A failed LUT load leaves world data still refused.
            Assert.True(DRAVANIA.createWorldData(id, 0, 1, profile, ref world) < 0);
        }
    }
}
