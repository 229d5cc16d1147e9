/*
 * Exercises each wrapper job against simulated sensors on this machine, asserting exact return
 * codes and read-back values. The jobs are version, connection bookkeeping and id reuse, IO
 * loopback and sensor info. They also include parameter setters, live-image and profile
 * acquisition through registered callbacks, and laser status. The rest are address change and
 * firmware update, splitting of type 3 profile data, LUT world coordinates both ways, and
 * remapping to a matrix. Each test starts from the fresh init and cleared message list that the
 * WrapperTest constructor sets up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using SyreLor;
using Xunit;
using C = SyreLor.DRAVANIA.Constants;

namespace SyreLor.Tests
{
    /// <summary>
    /// One test a job of the wrapper, through its public methods as the demos call them.
    /// </summary>
    public class WrapperJobTests : WrapperTest
    {
        [Fact]
        public void VersionAndInitMessage()
        {
            string version = "";
            Assert.Equal(0, DRAVANIA.getAPIVersion(ref version));
            Assert.Equal(C.SR_API_VERSION, version);
            // Init's message carries sensor id -1 rather than the id of a sensor.
            Assert.Contains(Messages(), m => m.SensorId == -1 && m.Type == C.MSGTYPE_INFO
                && m.Data1 == C.MSGGROUP_API && m.Data2 == C.MSGGROUP_API_INITIALIZED);
        }

        [Fact]
        public void ConnectAndDisconnect()
        {
            int id = Connect();
            // The first connection after init gets id 0.
            Assert.Equal(0, id);
            string name = "", ip = "";
            Assert.Equal(0, DRAVANIA.getName(id, ref name));
            Assert.Equal(0, DRAVANIA.getIp(id, ref ip));
            Assert.Equal((Name, Ip), (name, ip));
            Assert.Equal(Port, DRAVANIA.getPortNum(id));
            Assert.Equal(0, DRAVANIA.getCamIndex(id));
            Assert.Equal(C.STATE_CAMERA_CONNECTED, DRAVANIA.getConnectionState(id));
            Assert.Contains(Messages(), m => m.SensorId == id && m.Type == C.MSGTYPE_CONNECTION && m.Data1 == C.CAMERA_CONNECTED);

            // disconnectSensor takes the name and returns the freed id; after it,
            // getConnectionState treats that id as unused and returns -1.
            Assert.Equal(id, DRAVANIA.disconnectSensor(Name));
            Assert.Contains(Messages(), m => m.SensorId == id && m.Type == C.MSGTYPE_CONNECTION && m.Data1 == C.CAMERA_DISCONNECTED);
            Assert.Equal(-1, DRAVANIA.getConnectionState(id));

            // disconnecting a sensor that is not the last: the others keep their ids, a new one takes the free id
            Assert.Equal((0, 1), (Connect("Sensor1"), Connect("Sensor2")));
            Assert.Equal(0, DRAVANIA.disconnectSensor("Sensor1"));
            Assert.Equal(0, DRAVANIA.getName(1, ref name));
            Assert.Equal("Sensor2", name);
            // Sensor1's freed id 0 is reused by Sensor3 while Sensor2 keeps 1, and getCamIndex
            // returns each id unchanged.
            Assert.Equal(0, Connect("Sensor3"));
            Assert.Equal((0, 1), (DRAVANIA.getCamIndex(0), DRAVANIA.getCamIndex(1)));

            // a known name at another address: that sensor, moved there
            Assert.Equal(1, DRAVANIA.connectSensor("Sensor2", "127.0.0.2", 41));
            Assert.Equal(0, DRAVANIA.getIp(1, ref ip));
            Assert.Equal(("127.0.0.2", 41), (ip, DRAVANIA.getPortNum(1)));
            Assert.Equal(C.STATE_CAMERA_CONNECTED, DRAVANIA.getConnectionState(1));
            // The move is reported as a disconnect then a connect for id 1; TakeLast skips that
            // id's first connect message.
            Assert.Equal(new[] { C.CAMERA_DISCONNECTED, C.CAMERA_CONNECTED },
                Messages().Where(m => m.SensorId == 1 && m.Type == C.MSGTYPE_CONNECTION).Select(m => m.Data1).TakeLast(2));
        }

        [Fact]
        public void HeartbeatAndIoLoopback()
        {
            int id = Connect();
            int input = 0;
            // Output 2 set to 1 reads back as input 2 at 1, and clearing it reads back 0, so
            // output 2 is looped to input 2.
            Assert.Equal(0, DRAVANIA.setOutput(id, 2, 1));
            Assert.Equal(0, DRAVANIA.getInput(id, 2, ref input));
            Assert.Equal(1, input);
            // the demos light input lamp 2 from bit 10 of the IO status message
            WaitFor(() => Messages().Any(m => m.SensorId == id && m.Type == C.MSGTYPE_DATA && m.Data1 == C.DATATYPE_IO && m.Data2 == 0x400));
            // getTemp is read only after the IO status message has arrived.
            Assert.True(DRAVANIA.getTemp(id) > 0);

            Assert.Equal(0, DRAVANIA.setOutput(id, 2, 0));
            Assert.Equal(0, DRAVANIA.getInput(id, 2, ref input));
            Assert.Equal(0, input);
        }

        [Fact]
        public void SensorInfo()
        {
            int id = Connect();
            string mac = "", serial = "", sw = "", hw = "", partNumber = "", productName = "";
            int width = 0, height = 0, centerX = 0, centerY = 0;
            Assert.Equal(0, DRAVANIA.getMACAdr(id, ref mac));
            Assert.Equal(0, DRAVANIA.getSerial(id, ref serial));
            Assert.Equal(0, DRAVANIA.getSwVersion(id, ref sw));
            Assert.Equal(0, DRAVANIA.getHwVersion(id, ref hw));
            Assert.Equal(0, DRAVANIA.getSensorType(id, ref partNumber));
            Assert.Equal(0, DRAVANIA.getSensorName(id, ref productName));
            Assert.Equal(0, DRAVANIA.getSensorSize(id, ref width, ref height));
            Assert.Equal(0, DRAVANIA.getSensorCenterPosition(id, ref centerX, ref centerY));

            Assert.Equal("02-53-52-00-00-01", mac);         // found at 127.0.0.1
            Assert.Equal("0-1-0-40-1", serial);
            Assert.Equal("SIM 1.0.0", sw);
            Assert.Equal("SIM-HW 1.0", hw);
            Assert.Equal("SR7000-1280x1024", partNumber);
            Assert.Equal("SR7000 simulated sensor", productName);
            // The centre is half the size in each direction: 640 of 1280, 512 of 1024.
            Assert.Equal((1280, 1024, 640, 512), (width, height, centerX, centerY));
        }

        [Fact]
        public void ParameterFileSetReadBackAndSend()
        {
            int id = Connect();
            Assert.Equal(0, DRAVANIA.readCamParsFromFile(FixedModePar));
            int a = 0, b = 0, c = 0, d = 0, e = 0, f = 0, g = 0;
            // Loading the fixed-mode file sets the full 1280 by 1024 window at the origin; every
            // setter below is then checked through its matching getter.
            Assert.Equal(0, DRAVANIA.getImager(id, ref a, ref b, ref c, ref d, ref e, ref f));
            Assert.Equal((0, 0, 1280, 1024, 0, 0), (a, b, c, d, e, f));

            Assert.Equal(0, DRAVANIA.setImager(id, 8, 16, 640, 480, 1, 2));
            Assert.Equal(0, DRAVANIA.getImager(id, ref a, ref b, ref c, ref d, ref e, ref f));
            Assert.Equal((8, 16, 640, 480, 1, 2), (a, b, c, d, e, f));
            Assert.Equal(0, DRAVANIA.setExposure(id, 1, 300, 600));
            Assert.Equal(0, DRAVANIA.getExposure(id, ref a, ref b, ref c));
            Assert.Equal((1, 300, 600), (a, b, c));
            Assert.Equal(0, DRAVANIA.setTrigger(id, 1, 2, 3, 4, 500, 6, 7));
            Assert.Equal(0, DRAVANIA.getTrigger(id, ref a, ref b, ref c, ref d, ref e, ref f, ref g));
            Assert.Equal((1, 2, 3, 4, 500, 6, 7), (a, b, c, d, e, f, g));
            Assert.Equal(0, DRAVANIA.SetParamProfile(id, 50, 200));
            Assert.Equal(0, DRAVANIA.GetParamProfile(id, ref a, ref b));
            Assert.Equal((50, 200), (a, b));

            Assert.Equal(0, DRAVANIA.sendParsToCam(id));
            // sendParsToCam is confirmed by a status message with the params-received code.
            Assert.Contains(Messages(), m => m.SensorId == id && m.Data1 == C.MSGGROUP_STATUS && m.Data2 == C.MSGGROUP_STATUS_PARAMS_RECEIVED);
        }

        [Fact]
        public void LiveAcquisition()
        {
            int id = Connect();
            short[] image = null;
            int width = 0, height = 0;
            DRAVANIA.registerUserCB(C.SRCB_CAMDATAMODE, C.DEFAULT_LIVEIMAGE_CHANNEL,
                (int sensorId, int dattyp, int startX, int h, int w, ref short[] data) =>
                {
                    // Only the first frame after each reset is kept, and only its first h*w
                    // values; later frames are ignored until Capture clears image again.
                    if (image == null)
                    {
                        (width, height) = (w, h);
                        image = data.Take(h * w).ToArray();
                    }
                    return 0;
                });
            // Packet size 1 and profiles 0, then a 1280 by 512 window starting at row 256, which
            // the sizes passed to the callback confirm.
            SendPars(id, LiveImagePar, 1, 0, 0, 256, 1280, 512);
            short[] Capture()
            {
                // Cleared before starting so the wait cannot end on a frame from an earlier
                // capture; the sensor is stopped once a frame is held.
                image = null;
                Assert.Equal(0, DRAVANIA.startSensor(id));
                WaitFor(() => image != null);
                Assert.Equal(0, DRAVANIA.stopSensor(id));
                return image;
            }

            Assert.All(Capture(), pixel => Assert.Equal(0, pixel));    // laser off after connecting: no line
            Assert.Equal((1280, 512), (width, height));

            // With the laser on, each column has at least one lit row; pixels are row-major, so
            // row r of column c sits at r*width+c.
            Assert.Equal(0, DRAVANIA.setLaser(id, 1, 99, 1, 100));
            short[] lit = Capture();
            for (int col = 0; col < width; col++)
            {
                Assert.Contains(Enumerable.Range(0, height), row => lit[row * width + col] > 0);
            }
        }

        [Fact]
        public void ProfileAcquisition()
        {
            int id = Connect();
            var packets = new List<(int dattyp, int startX, int height, int width, short[] profile, short[] intensity, short[] llt)>();
            DRAVANIA.registerUserCB(C.SRCB_SENSORDEFAULTMODE, C.DEFAULT_PROFILEIMAGE_CHANNEL,
                (int sensorId, int dattyp, int startX, int h, int w, ref short[] profile, ref short[] intensity, ref short[] llt, int numExtData, ref int[] extData) =>
                {
                    // One tuple per packet, in arrival order.
                    lock (packets) packets.Add((dattyp, startX, h, w, profile, intensity, llt));
                    return 0;
                });
            Assert.Equal(0, DRAVANIA.setLaser(id, 1, 0, 1, 100));
            // Packet size 40 and 100 profiles give packets of 40, 40 and 20 profiles, each 640
            // points wide from column 64.
            SendPars(id, FixedModePar, 40, 100, 64, 0, 640, 1024);

            Assert.Equal(0, DRAVANIA.startSensor(id));
            Assert.Equal(1, DRAVANIA.isRunning(id));
            // isRunning is 1 right after start and returns to 0 by itself when the scan ends.
            WaitFor(() => DRAVANIA.isRunning(id) == 0);     // the scan ends after 100 profiles
            Assert.True(DRAVANIA.getFps(id) > 0);

            Assert.Equal(new[] { 40, 40, 20 }, packets.Select(p => p.height));
            Assert.All(packets, p => Assert.Equal((C.DATATYPE_PROFILE_PLUS_INTENSITY, 64, 640), (p.dattyp, p.startX, p.width)));
            var points = packets.SelectMany(p => p.profile.Select((z, i) => (z, intensity: p.intensity[i], llt: p.llt[i]))).ToArray();
            // Profile values count sixteenths of an imager row, as the division by 16 in the LUT
            // test shows, so they stay within 1024 rows; intensity fits the 10 bits that
            // getProfileComponents splits off.
            Assert.All(points, q => Assert.InRange(q.z, 16, 1024 * 16 - 1));
            Assert.All(points, q => Assert.InRange(q.intensity, 1, 1023));
            Assert.All(points, q => Assert.True(q.llt > 0));
        }

        [Fact]
        public void ExtendedDataCallback()
        {
            int id = Connect();
            var numbers = new List<short>();
            var lengths = new List<(int extDataLen, int dataLength)>();
            DRAVANIA.registerUserCB(C.SRCB_CAMDATAEXTMODE, C.DEFAULT_PROFILEIMAGE_CHANNEL,
                (int sensorId, int dattyp, int startX, int h, int w, ref short[] data, int extDataLen, ref short[] extData) =>
                {
                    lock (numbers)
                    {
                        numbers.AddRange(extData);
                        // data.Length divided by the packet width gives its profile count.
                        lengths.Add((extDataLen, data.Length / w));
                    }
                    return 0;
                });
            // Packet size 10 and 30 profiles give three packets, whose extra values number the
            // profiles 0 to 29 in order.
            SendPars(id, FixedModePar, 10, 30, 0, 0, 1280, 1024);
            Assert.Equal(0, DRAVANIA.startSensor(id));
            WaitFor(() => DRAVANIA.isRunning(id) == 0);
            Assert.Equal(new[] { (1, 10), (1, 10), (1, 10) }, lengths);     // one value a profile, 10 profiles a packet
            Assert.Equal(Enumerable.Range(0, 30).Select(n => (short)n), numbers);    // each profile's running number
        }

        [Fact]
        public void LaserStatus()
        {
            int id = Connect();
            // A new connection starts with the laser neither enabled nor lit.
            Assert.Equal((0, 0), (DRAVANIA.getLaserEnableStatus(id), DRAVANIA.getLaserLightStatus(id)));
            Assert.Equal(0, DRAVANIA.setLaser(id, 1, 0, 1, 100));
            Assert.Equal((1, 1), (DRAVANIA.getLaserEnableStatus(id), DRAVANIA.getLaserLightStatus(id)));
            Assert.Equal(0, DRAVANIA.setLaser(id, 99, 99, 99, 0));      // enabled, no power: no light
            Assert.Equal((1, 0), (DRAVANIA.getLaserEnableStatus(id), DRAVANIA.getLaserLightStatus(id)));
            // A refused setLaser returns nonzero and leaves the enable status at 1.
            Assert.NotEqual(0, DRAVANIA.setLaser(id, 1, 0, 2, 100));
            Assert.Equal(1, DRAVANIA.getLaserEnableStatus(id));
        }

        [Fact]
        public void ChangeIpAndUpdateCam()
        {
            int id = Connect();
            // The new address as four bytes in unmanaged memory, which changeIp reads through the
            // pointer.
            IntPtr address = Marshal.AllocHGlobal(4);
            Marshal.Copy(new byte[] { 127, 0, 0, 2 }, 0, address, 4);
            Assert.Equal(0, DRAVANIA.changeIp(id, address, 41));
            string ip = "";
            Assert.Equal(0, DRAVANIA.getIp(id, ref ip));
            Assert.Equal(("127.0.0.2", 41), (ip, DRAVANIA.getPortNum(id)));

            string file = Path.GetTempFileName();
            File.WriteAllText(file, "SIM 2.0.0\nfirmware image\n");
            // The update restarts the connection, and getSwVersion then returns the file's first
            // line.
            Assert.Equal(0, DRAVANIA.updateCam(id, Marshal.StringToHGlobalAnsi(file)));
            File.Delete(file);
            string sw = "";
            Assert.Equal(0, DRAVANIA.getSwVersion(id, ref sw));
            Assert.Equal("SIM 2.0.0", sw);
            Assert.Equal(C.STATE_CAMERA_CONNECTED, DRAVANIA.getConnectionState(id));
            // The message list was cleared by init, so only this test's connect, the update's
            // disconnect and its reconnect appear.
            Assert.Equal(new[] { C.CAMERA_CONNECTED, C.CAMERA_DISCONNECTED, C.CAMERA_CONNECTED },
                Messages().Where(m => m.Type == C.MSGTYPE_CONNECTION).Select(m => m.Data1));
        }

        [Fact]
        public void ProfileComponents()
        {
            // data type 3: profile, then intensity (10 bits) and laser line thickness (above) for each point
            short[] data = { 100, 5 << 10 | 700, 200, 3 << 10 | 20 };
            short[] profile = new short[2], intensity = new short[2], llt = new short[2];
            int height = 1, width = 4;
            // Width comes back as 2, since each point took two values of the input row.
            Assert.Equal(0, DRAVANIA.getProfileComponents(3, ref height, ref width, ref data, ref profile, ref intensity, ref llt));
            Assert.Equal(2, width);
            Assert.Equal(new short[] { 100, 200 }, profile);
            Assert.Equal(new short[] { 700, 20 }, intensity);
            Assert.Equal(new short[] { 5, 3 }, llt);
        }

        [Fact]
        public void LutWorldDataAndBack()
        {
            int id = Connect();
            // A 260-byte buffer with a zero first byte, so it reads as empty until readLutInfoFile
            // writes text into it.
            IntPtr path = Marshal.StringToHGlobalAnsi(Lut), info = Marshal.AllocHGlobal(260);
            Marshal.WriteByte(info, 0);
            Assert.Equal(0, DRAVANIA.readLutInfoFile(id, path, info));
            Assert.Equal("SRN_00-00-810", Marshal.PtrToStringAnsi(info));
            Assert.Equal(0, DRAVANIA.loadLutFromFile(id, Lut));
            // Value 0 marks a point without world data; the others are rows 500 and 300 in
            // sixteenths.
            short[] profile = { 0, 500 * 16, 300 * 16 };
            IntPtr pProfile = Marshal.AllocHGlobal(profile.Length * 2);
            Marshal.Copy(profile, 0, pProfile, profile.Length);
            var world = new DRAVANIA.SR_3DPOINT[profile.Length];
            // Start column 100 puts point i at image column 100+i: point 1 gives x =
            // (101-640)*0.044 = -23.716 mm and z = (500-512)*0.05 = -0.6 mm.
            Assert.Equal(0, DRAVANIA.createWorldData(id, 100, profile.Length, pProfile, ref world));

            Assert.Equal((C.NONWORLDVALUE, C.NONWORLDVALUE), (world[0].x, world[0].z));
            Assert.Equal((101 - 640) * 0.044f, world[1].x, 3);    // SRN_00-00-810.lut: pitch x 0.044 mm, centre x 640
            Assert.Equal((500 - 512) * 0.05f, world[1].z, 3);     // pitch z 0.05 mm, centre z 512
            for (int i = 1; i < profile.Length; i++)
            {
                int x = 0, y = 0;
                // WorldToImage reverses the mapping, back to column 100+i and whole row
                // profile[i]/16.
                Assert.Equal(0, DRAVANIA.WorldToImage(id, ref world[i], ref x, ref y));
                Assert.Equal((100 + i, profile[i] / 16), (x, y));
            }
        }

        [Fact]
        public void RemapWorldToMatrix()
        {
            var world = new[]
            {
                new DRAVANIA.SR_3DPOINT { x = -9, z = 2 },
                new DRAVANIA.SR_3DPOINT { x = 1, z = 3 },
                new DRAVANIA.SR_3DPOINT { x = C.NONWORLDVALUE, z = C.NONWORLDVALUE },
                new DRAVANIA.SR_3DPOINT { x = 6, z = 4 },
            };
            short[] intensity = { 10, 20, 30, 40 }, iS = new short[4], zS = new short[4];
            // four cells of 5 mm over [-10, 10); z 1 mm above the offset is 2 steps of 0.5 mm
            Assert.Equal(0, DRAVANIA.remapWorldToMatrix(ref world, ref intensity, 4, -10, 10, ref iS, ref zS, 1, 0.5f));
            // x -9 falls in cell 0, 1 in cell 2 and 6 in cell 3; cell 1 gets nothing and stays 0,
            // and the non-world point is skipped. z 2, 3 and 4, less the offset 1, in steps of
            // 0.5, give 2, 4 and 6.
            Assert.Equal(new short[] { 10, 0, 20, 40 }, iS);
            Assert.Equal(new short[] { 2, 0, 4, 6 }, zS);
        }

        [Fact]
        public void ErrorStrings()
        {
            string text = "";
            // A known code returns 0 and text naming the problem.
            Assert.Equal(0, DRAVANIA.getErrorString(-1002, ref text));
            Assert.Contains("sensor ID", text);
            // The code from a failed file read maps to text that includes the file name.
            int code = DRAVANIA.readCamParsFromFile(Path.Combine(Resources, "missing.par"));
            Assert.Equal(0, DRAVANIA.getErrorString(code, ref text));
            Assert.Contains("missing", text);
            // An unknown code returns nonzero yet still writes a message quoting the code.
            Assert.NotEqual(0, DRAVANIA.getErrorString(12345, ref text));
            Assert.Contains("unknown error code 12345", text);
        }
    }
}
