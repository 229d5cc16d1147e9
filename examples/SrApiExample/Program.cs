/*
 * Connects to a sensor at the given address, fetches one live image and then a run of profile
 * packets, and converts the first profile into world coordinates. The wrapper delivers data
 * through callbacks registered before the connection. Those callbacks fill the static fields,
 * which Main polls and reads once each acquisition is done. Each acquisition loads a parameter
 * file and sends it to the camera before starting the sensor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using SyreLor;

namespace SrApiExample
{
    /// <summary>
    /// A short run of the SR API wrapper (SyreLor.DRAVANIA), doing the host's part as the demos do.
    /// Usage: SrApiExample [sensor IP address, default 127.0.0.1]
    /// </summary>
    class Program
    {
        /// <summary>
        /// Holds only the first live image delivered, stored row-major, so a pixel is at row *
        /// imageWidth + col.
        /// </summary>
        static short[] image;
        static int imageWidth, imageHeight;
        /// <summary>
        /// Each entry is one packet of several profiles laid end to end, profileWidth values
        /// apiece; width and start column reflect the latest packet.
        /// </summary>
        static List<short[]> profiles = new List<short[]>();
        static int profileWidth, profileStartX;

        static int StatusMessage(int sensorId, int msgType, int msgdata1, int msgdata2, string msg)
        {
            if (msgType != DRAVANIA.Constants.MSGTYPE_DATA)     // not the IO status, several times a second
            {
                Console.WriteLine("  status: sensor " + sensorId + ", type " + msgType + ", " + msgdata1 + ", " + msgdata2 + ": " + msg);
            }
            return 0;
        }

        static int LiveImage(int sensorId, int dattyp, int startX, int height, int width, ref short[] data)
        {
            // Only the first frame is kept; Main waits for this field to become non-null.
            if (image == null)
            {
                imageWidth = width;
                imageHeight = height;
                // Take plus ToArray copies exactly height * width values into a new array.
                image = data.Take(height * width).ToArray();
            }
            return 0;
        }

        static int Profiles(int sensorId, int dattyp, int startX, int height, int width,
            ref short[] profile, ref short[] intensity, ref short[] llt, int numExtData, ref int[] extData)
        {
            // Serializes updates to the list and to the width and start fields.
            lock (profiles)
            {
                profileWidth = width;
                profileStartX = startX;
                profiles.Add(profile);
            }
            return 0;
        }

        static int Main(string[] args)
        {
            string ip = args.Length > 0 ? args[0] : "127.0.0.1";
            string resources = Path.Combine(AppContext.BaseDirectory, "resources", "sr_api_csharp_demo");
            string text = "";

            DRAVANIA.getAPIVersion(ref text);
            Console.WriteLine("SR API version " + text);
            DRAVANIA.init(StatusMessage);
            DRAVANIA.registerUserCB(DRAVANIA.Constants.SRCB_CAMDATAMODE, DRAVANIA.Constants.DEFAULT_LIVEIMAGE_CHANNEL, LiveImage);
            DRAVANIA.registerUserCB(DRAVANIA.Constants.SRCB_SENSORDEFAULTMODE, DRAVANIA.Constants.DEFAULT_PROFILEIMAGE_CHANNEL, Profiles);

            // A negative id is an error code, turned into text by getErrorString before exiting
            // with 1.
            int id = DRAVANIA.connectSensor("Sensor0", ip, (ushort)40);
            if (id < 0)
            {
                DRAVANIA.getErrorString(id, ref text);
                Console.WriteLine("connectSensor: " + text);
                return 1;
            }
            string mac = "", serial = "", sw = "", name = "";
            int width = 0, height = 0;
            DRAVANIA.getMACAdr(id, ref mac);
            DRAVANIA.getSerial(id, ref serial);
            DRAVANIA.getSwVersion(id, ref sw);
            DRAVANIA.getSensorName(id, ref name);
            DRAVANIA.getSensorSize(id, ref width, ref height);
            Console.WriteLine(name + " at " + ip + ": MAC " + mac + ", serial " + serial + ", software " + sw + ", " + width + " x " + height + " pixels");
            DRAVANIA.setLaser(id, 1, 99, 1, 100);

            // one live image
            DRAVANIA.readCamParsFromFile(Path.Combine(resources, "Parameter", "SR700_LiveImage.par"));
            DRAVANIA.sendParsToCam(id);
            DRAVANIA.startSensor(id);
            while (image == null) Thread.Sleep(10);
            // For each column, the row with the highest value wins; OrderByDescending is stable,
            // so a tie yields the lowest row, e.g. index row * imageWidth + 640 for column 640.
            DRAVANIA.stopSensor(id);
            Console.WriteLine("Live image " + imageWidth + " x " + imageHeight + "; top row of the line in columns 0, 640, 1279: " +
                string.Join(", ", new[] { 0, 640, 1279 }.Select(col =>
                    Enumerable.Range(0, imageHeight).OrderByDescending(row => image[row * imageWidth + col]).First())));

            // a few profile packets
            DRAVANIA.readCamParsFromFile(Path.Combine(resources, "Parameter", "SR700_3DFixedMode.par"));
            DRAVANIA.SetParamProfile(id, 100, 300);
            DRAVANIA.sendParsToCam(id);
            // The sensor is polled until isRunning no longer returns 1.
            DRAVANIA.startSensor(id);
            while (DRAVANIA.isRunning(id) == 1) Thread.Sleep(10);
            // Packet length divided by width gives profiles per packet, e.g. 128000 / 1280 = 100;
            // the sample reads profile 50 of the second packet, labelled 150 on that basis. This
            // needs at least two packets.
            Console.WriteLine(profiles.Count + " profile packets of " + profiles[0].Length / profileWidth + " profiles x " + profileWidth +
                ", " + DRAVANIA.getFps(id) + " profiles/s; profile 150, columns 400, 640, 900 (1/16 pixel): " +
                string.Join(", ", new[] { 400, 640, 900 }.Select(col => profiles[1][50 * profileWidth + col])));

            // world data of the first received profile
            DRAVANIA.loadLutFromFile(id, Path.Combine(resources, "Calibration", "SRN_00-00-810.lut"));
            // The unmanaged buffer holds one profile: the first profileWidth values of the first
            // packet, freed once createWorldData returns.
            IntPtr profile = Marshal.AllocHGlobal(profileWidth * sizeof(short));
            Marshal.Copy(profiles[0], 0, profile, profileWidth);
            // One point per column, so world[1279] assumes a width of at least 1280.
            DRAVANIA.SR_3DPOINT[] world = new DRAVANIA.SR_3DPOINT[profileWidth];
            DRAVANIA.createWorldData(id, profileStartX, profileWidth, profile, ref world);
            Marshal.FreeHGlobal(profile);
            Console.WriteLine("World data (mm) of profile 0: " +
                string.Join("; ", new[] { 0, 640, 1279 }.Select(col => "x " + world[col].x.ToString("F3") + ", z " + world[col].z.ToString("F3"))));

            DRAVANIA.stopSensor(id);
            DRAVANIA.disconnectSensor("Sensor0");
            return 0;
        }
    }
}
