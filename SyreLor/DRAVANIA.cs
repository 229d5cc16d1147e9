/*
 * Exposes a native sensor library as static C# methods that take a small integer sensor id instead
 * of a raw pointer. connectSensor copies a CAMDESC into unmanaged memory, hands that block to the
 * native connection manager and stores its pointer in m_camDescPtrs at the index that becomes the
 * sensor id. Most per-sensor methods look that pointer up through getCamdescFromId and return -1
 * when the slot is empty. The library calls back on its own thread into static trampolines
 * (callBackLive, callBackProfileExt, callBackDefault, MESSAGEHandler), which copy native buffers
 * into managed arrays and forward them to delegates stored by registerUserCB and init. Getters
 * pass AllocHGlobal buffers for the library to fill, read them back and free them before
 * returning. All state is static and shared by every caller and by the callback thread.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using JalteVan;

namespace SyreLor
{
    /* This is a wrapper class.
     * It provides a user friendly interface for the sensor API C++ module using C# types.
     * The connection to the C++ module is done with PInvoke functions that are defined in JalteVan.
    */

    public class DRAVANIA
    {
        // List of pointers to camera descriptions
        static List<System.IntPtr> m_camDescPtrs = new List<System.IntPtr>();
        
        //Define some constants
        private const int MAXIMAGERWIDTH = 1204; // maximum number of columns
        /// <summary>
        /// Together with MAXIMAGERWIDTH this sizes the static data array: 1204 * 99999 =
        /// 120,398,796 shorts, about 240 MB. The array is created with the class's static fields
        /// and lives as long as the class, because the field is static.
        /// </summary>
        private const int MAXNUMLINES = 99999; // maximum numbers of lines, needed for static data array
        /// <summary>
        /// Sizes liveData: 1204 * 9600 = 11,558,400 bytes. callBackLive copies height * width bytes
        /// into it, so one live image must fit in that many pixels, e.g. 1204 columns by 9600
        /// lines.
        /// </summary>
        private const int MAXLIVELINES = 9600; // maximum live video lines, needed for static data array for live images!

        // Do not instantiate a new SyreLor.Constants class.
        public class Constants : JalteVan.DRAVANIA_Constants { }

        // Message handler delegate, kept as static field so the GC does not collect it
        private static JalteVan.DRAVANIA_NativeFunctions.Del_MESSAGEHandler MSGHandler = new JalteVan.DRAVANIA_NativeFunctions.Del_MESSAGEHandler(MESSAGEHandler);

        // Define the callback function for live images. This is executed in the callback thread
        private static JalteVan.DRAVANIA_NativeFunctions.CBUserFunction CB_Live = new JalteVan.DRAVANIA_NativeFunctions.CBUserFunction(callBackLive);
        /// <summary>
        /// Signature of user callbacks for live images. callBackLive passes the static data field
        /// by ref, so a callee that assigns a new array to the parameter replaces that field for
        /// every later image.
        /// </summary>
        public delegate int CBFunc(int sensorId, int dattyp, int startX, int height, int width, ref short[] data);
        public static CBFunc m_userCbf1 = null; // pointer to CB function in mainwindow
        public static CBFunc m_userCbf2 = null;
        /// <summary>
        /// Receives each live image widened from bytes to shorts. The same array is reused on every
        /// callBackLive call, so entries past height * width are left over from earlier images, and
        /// a callee must copy whatever it keeps before the next image overwrites it.
        /// </summary>
        static short[] data = new short[MAXIMAGERWIDTH * MAXNUMLINES]; // data array as static field. Otherwise GC will delete it
        /// <summary>
        /// Set by the CBFunc overload of registerUserCB and invoked from callBackLive on the
        /// library's callback thread. A later registration replaces it, so only one live-image
        /// delegate is active at a time.
        /// </summary>
        public static CBFunc m_userCbf = null; // pointer to CB function
        /// <summary>
        /// Staging buffer for raw 8-bit live pixels. Marshal.Copy moves them here from native
        /// memory in one block, and they are then widened into data one by one.
        /// </summary>
        static byte[] liveData = new byte[MAXIMAGERWIDTH * MAXLIVELINES];

        // Define the callback function for profiles with external data. This is executed in the callback thread
        private static JalteVan.DRAVANIA_NativeFunctions.CBUserFunctionExtData CB_extData = new JalteVan.DRAVANIA_NativeFunctions.CBUserFunctionExtData(callBackProfileExt);
        /// <summary>
        /// Callback signature for profiles with extra per-line values. data holds height * width
        /// shorts and extData holds height * extDataLen shorts. Both arrays are new on every call,
        /// so the callee may keep them.
        /// </summary>
        public delegate int CBFuncExtData(int sensorId, int dattyp, int startX, int height, int width, ref short[] data, int extDataLen, ref short[] extData /*1to3short + 1PSD + 1intensity*/);
        /// <summary>
        /// Set by the CBFuncExtData overload of registerUserCB and called from callBackProfileExt;
        /// registering again replaces it.
        /// </summary>
        public static CBFuncExtData m_userCbfextd1 = null; // pointer to CB function
        
         // Define the callback function with all profile modes. This is executed in the callback thread
         private static JalteVan.DRAVANIA_NativeFunctions.CBUserFunctionDefault CB_default = new JalteVan.DRAVANIA_NativeFunctions.CBUserFunctionDefault(callBackDefault);
         /// <summary>
         /// Callback signature covering all profile modes. profile, intensity and llt each arrive
         /// as height * width shorts, and extData as height * numExtData ints. Channels that are
         /// not filled for the current dattyp stay all zero.
         /// </summary>
         public delegate int CBFuncDefaultMode(int sensorId, int dattyp, int startX, int height, int width, ref short[] profile, ref short[] intensity, ref short[] llt, int numExtData, ref int[] extData /*2 channels in profile mode (profile and intensity), 3 in LLT mode, 1 in intensity mode*/);
         /// <summary>
         /// Set by the CBFuncDefaultMode overload of registerUserCB and called from
         /// callBackDefault. A later registration replaces it, so only one such delegate is active
         /// at a time.
         /// </summary>
         public static CBFuncDefaultMode m_userCbfdefault = null; // pointer to CB function
         
         // statusCallback
         public delegate int StatusCB(int sensorId, int msgType, int msgdata1, int msgdata2, string msg);
         /// <summary>
         /// Status delegate stored by init and called by MESSAGEHandler for every message routed
         /// through it. The sensor id is -1 when the message comes without a camera description.
         /// </summary>
         static StatusCB m_statusCbf = null;

        // Public type definitions = public API structures
        public struct SR_3DPOINT { public float x; public float y; public float z; }

        // Status message data: msgType 4 (data) with msgdata1 STATUS_PONG is the sensor's alive message
        public enum Status { STATUS_PONG = 1 }

        // Connection state as returned by getConnectionState (STATE_CAMERA_CONNECTED)
        public enum ConnState { CONN_CONNECTED = Constants.STATE_CAMERA_CONNECTED }

        // Callback types for registerUserCB: event based live images (SRCB_CAMDATAMODE), default mode profiles (SRCB_SENSORDEFAULTMODE)
        public enum CB_TYPE { CBTYPE_EVENTBASED = Constants.SRCB_CAMDATAMODE, CBTYPE_DEFAULT = Constants.SRCB_SENSORDEFAULTMODE }

        // Callback data channels for registerUserCB (DEFAULT_LIVEIMAGE_CHANNEL, DEFAULT_PROFILEIMAGE_CHANNEL)
        public enum CbData { CBDATA_PROFILE = Constants.DEFAULT_LIVEIMAGE_CHANNEL, CBDATA_ALL = Constants.DEFAULT_PROFILEIMAGE_CHANNEL }

        // Parameter files of the demo: par=0 live image, par=1 3D fixed mode
        public enum CONFIG_PARFILES { PAR_SR7000_LIVEIMAGE = 0, PAR_SR7000_3DFIXEDMODE = 1 }

        // Public function definitions = public API functions (only calling not defining them)

        #region version
        // Returns API version as string
        public static int getAPIVersion(ref string version)
        {
            // The native call writes the address of a version string into verPtr. The wrapper
            // converts that string to a managed one and does not free it.
            System.IntPtr verPtr = new System.IntPtr();
            int res = JalteVan.DRAVANIA_NativeFunctions.SR_API_GetAPIVersion(ref verPtr);
            // PtrToStringAnsi reads up to the first zero byte; a verPtr left at zero gives null.
            version = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(verPtr);

            // The native result code is returned unchanged, and version has already been set even
            // when that code signals failure.
            return res;
        }
        #endregion

        #region callback functions
        // Callback function getting called by the dll
        private static int callBackLive(System.IntPtr cdPtr, int dattyp, int startX, int height, int width, System.IntPtr Data)
        {         
            // A zero camera description pointer skips the whole callback: nothing is copied and
            // the user delegate is not called, but the library still gets 0.
            if(cdPtr.ToInt64() != 0)
            {
                // PtrToStructure makes a managed copy of the native CAMDESC. Only its cam_index is
                // used, which connectSensor set to the sensor's slot in m_camDescPtrs, so the user
                // sees the same id that connectSensor returned.
                JalteVan.CAMDESC camd = (JalteVan.CAMDESC)System.Runtime.InteropServices.Marshal.PtrToStructure(cdPtr, typeof(JalteVan.CAMDESC));

                // Copies height * width bytes, one byte per pixel; e.g. 640 columns by 480 lines
                // moves 307,200 bytes into liveData.
                System.Runtime.InteropServices.Marshal.Copy(Data, liveData, 0, height * width);
                // Widens each byte into the short array that the CBFunc signature expects. byte is
                // unsigned, so a pixel of 200 becomes the short 200, not a negative value.
                for (int i = 0; i < (height * width); ++i) { data[i] = liveData[i]; }                
                // Runs on the library's callback thread, so the user delegate must not assume it
                // runs on the thread that called registerUserCB.
                m_userCbf(camd.cam_index, dattyp, startX, height, width, ref data);
            }
            // The library always gets 0 back, whatever the user delegate returned.
            return 0;
        }

        // Callback function for profiles with external data. Getting called by the dll
        private static int callBackProfileExt(System.IntPtr cdPtr, int dattyp, int startX, int height, int width, System.IntPtr Data, int extDataLen, System.IntPtr extData)
        {
            // The arrays are allocated before the pointer check, so every call creates new ones.
            // Because they are never reused, the callee may hold on to them after returning.
            short[] cb_data = new short[height * width];
            // Extra values are counted per line: with height 100 and extDataLen 5 this buffer
            // holds 500 shorts.
            short[] cb_extdata = new short[height * extDataLen];
            if (cdPtr.ToInt64() != 0)
            {
                JalteVan.CAMDESC camd = (JalteVan.CAMDESC)System.Runtime.InteropServices.Marshal.PtrToStructure(cdPtr, typeof(JalteVan.CAMDESC));
                System.Runtime.InteropServices.Marshal.Copy(Data, cb_data, 0, height * width);
                // Both copies finish before the user delegate runs, so the native buffers are not
                // touched after the call returns to the library.
                System.Runtime.InteropServices.Marshal.Copy(extData, cb_extdata, 0, height * extDataLen);
                // The callee's return value is ignored, and 0 goes back to the library.
                m_userCbfextd1(camd.cam_index, dattyp, startX, height, width, ref cb_data, extDataLen, ref cb_extdata);
            }
            return 0;
        }

        // Callback function for profiles with all output modes. Getting called by the dll
        private static int callBackDefault(System.IntPtr cdPtr, int dattyp, int startX, int height, int width, System.IntPtr profile, System.IntPtr intensity, System.IntPtr llt, int numExtData, System.IntPtr extData)
        {
            // All three channel arrays have the full height * width size whatever dattyp is, so
            // the callee can index them the same way. Channels not copied below stay zero.
            short[] prof_data = new short[height * width];
            short[] int_data = new short[height * width];
            short[] llt_data = new short[height * width];
            // Extra data is stored as ints, height * numExtData of them. With numExtData 0 this is
            // an empty array, and it is still passed on.
            int[] ext_data = new int[height * numExtData];

            if (cdPtr.ToInt64() != 0)
            {
                JalteVan.CAMDESC camd = (JalteVan.CAMDESC)System.Runtime.InteropServices.Marshal.PtrToStructure(cdPtr, typeof(JalteVan.CAMDESC));
                // dattyp picks which native pointers are read. DATATYPE_PROFILE reads only
                // profile. DATATYPE_PROFILE_PLUS_INTENSITY reads profile, intensity and llt. Any
                // other value reads intensity.
                if (dattyp == Constants.DATATYPE_PROFILE) // profile
                {
                    System.Runtime.InteropServices.Marshal.Copy(profile, prof_data, 0, height * width);
                }
                else if (dattyp == Constants.DATATYPE_PROFILE_PLUS_INTENSITY) // 3D profile
                {
                    System.Runtime.InteropServices.Marshal.Copy(profile, prof_data, 0, height * width);
                    System.Runtime.InteropServices.Marshal.Copy(intensity, int_data, 0, height * width);
                    System.Runtime.InteropServices.Marshal.Copy(llt, llt_data, 0, height * width);
                }
                else // intensity
                {
                    // Every dattyp other than the two above lands here, so any other type value is
                    // handled as intensity-only data.
                    System.Runtime.InteropServices.Marshal.Copy(intensity, int_data, 0, height * width);
                }
                // The extData pointer is read only when there are extra values, so it is not
                // dereferenced when numExtData is 0 or negative.
                if (numExtData > 0)
                {
                    System.Runtime.InteropServices.Marshal.Copy(extData, ext_data, 0, height * numExtData);
                }

                // ext_data is passed even when nothing was copied into it, so the callee should
                // use numExtData to tell whether it holds values.
                m_userCbfdefault(camd.cam_index, dattyp, startX, height, width, ref prof_data, ref int_data, ref llt_data, numExtData, ref ext_data);
            }
            return 0;
        }
        #endregion 
        #region public helper functions
        // Returns data as seperate arrays
        public static int getProfileComponents(int dattyp, ref int height, ref int width, ref short[] data, ref short[] profData, ref short[] intensData, ref short[] lltData)
        {
            // Zero sizes are rejected before any copy: -1017 for width and -1018 for height.
            // Negative sizes pass this check and simply make the loops run zero times.
            if (width == 0) return -1017;
            if (height == 0) return -1018;
            // Types outside the range DATATYPE_PROFILE to DATATYPE_PROFILE_PLUS_INTENSITY also
            // return -1018. A value inside that range that matches no branch reaches the final
            // else with the same code.
            if (dattyp < Constants.DATATYPE_PROFILE || dattyp > Constants.DATATYPE_PROFILE_PLUS_INTENSITY) return -1018;

            int i; // index for data
            // For a single-channel type the input is copied unchanged into profData or intensData,
            // and width stays as it was. The target array must hold at least width * height
            // elements.
            if (dattyp == Constants.DATATYPE_PROFILE)
            {
                for (i = 0; i < width * height; i++)
                {
                    profData[i] = data[i];
                }
            }
            else if(dattyp == Constants.DATATYPE_INTENSITY)
            {
                for (i = 0; i < width * height; i++)
                {
                    intensData[i] = data[i];
                }
            }
            else if (dattyp == Constants.DATATYPE_PROFILE_PLUS_INTENSITY)
            {
                // Combined data is interleaved in pairs: data[i] is the profile value and data[i +
                // 1] packs intensity and llt. The output index therefore advances once per two
                // inputs, and each output array needs width * height / 2 elements.
                int index = 0;
                for (i = 0; i < width * height; i += 2)
                {
                    profData[index] = data[i];
                    // The low 10 bits are intensity, so it ranges from 0 to 1023. For example, a
                    // packed value of 0x1C05 (7173) gives 7173 & 0x3FF = 5.
                    intensData[index] = (short)(data[i + 1] & 0x03ff);
                    // The remaining upper bits are llt, so the same 0x1C05 shifted right by 10
                    // gives 7. The short is widened to int before the shift, so a negative packed
                    // value yields a negative llt.
                    lltData[index] = (short)(data[i + 1] >> 10);
                    index++;
                }
                // width is passed by ref and halved so that the caller sees the width of each
                // channel. For example, 1280 interleaved shorts per line come back as width 640
                // for each of the three arrays, while height is unchanged.
                width = width / 2;
            }
            else return -1018;

            return 0;
        }
        #endregion

        #region higher level API functions

        // Register callback function
        public static int registerUserCB(int CBtype, int command, CBFunc userCB)
        {
            // Only the user delegate is stored here. The library gets a pointer to the static
            // CB_Live trampoline, which stays reachable because it is held in a static field.
            m_userCbf = userCB;
            // GetFunctionPointerForDelegate gives an unmanaged entry point into the managed
            // delegate. That pointer stays valid only while CB_Live is reachable, which is why it
            // is static.
            System.IntPtr ptr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(CB_Live);
            // CBtype and command go to the library unchanged. All three overloads use the same
            // native registration and differ only in which trampoline they pass.
            return JalteVan.DRAVANIA_NativeFunctions.SR_API_RegisterUserCB(CBtype, command, ptr);
        }

        // Register callback function for profiles with external data (3 short + 1 PSD + 1 intensity)
        public static int registerUserCB(int CBtype, int command, CBFuncExtData userCB)
        {
            // Same pattern as the CBFunc overload, but the trampoline is CB_extData, which
            // allocates fresh arrays for every profile.
            m_userCbfextd1 = userCB;
            System.IntPtr ptr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(CB_extData);
            return JalteVan.DRAVANIA_NativeFunctions.SR_API_RegisterUserCB(CBtype, command, ptr);
        }

        // Register callback function that supports all profile modes
        public static int registerUserCB(int CBtype, int command, CBFuncDefaultMode userCB)
        {
            // Same pattern again, using CB_default. The user delegate must match the channel
            // layout chosen by the CBtype and command passed alongside it.
            m_userCbfdefault = userCB;
            System.IntPtr ptr = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(CB_default);
            return JalteVan.DRAVANIA_NativeFunctions.SR_API_RegisterUserCB(CBtype, command, ptr);
        }

        // Initialize API
        public static int init(StatusCB statuscb)
        {
            // The status delegate is stored before the library is initialised, so it is already
            // set for any message routed through MESSAGEHandler. MESSAGEHandler calls it without a
            // null check.
            m_statusCbf = statuscb;
            // The static MSGHandler delegate is passed rather than a new one, so the callback
            // target stays reachable for as long as the class is loaded.
            return JalteVan.DRAVANIA_NativeFunctions.SR_API_Init(MSGHandler);
        }

        // Message callback function getting called by the dll       
        private static int MESSAGEHandler(System.IntPtr cdPtr, int msgType, int msgdata1, int msgdata2, System.IntPtr msg)
        {
            // Starts from cam_index -1 so that a message without a camera description reaches the
            // status delegate with sensor id -1.
            JalteVan.CAMDESC cam0 = new JalteVan.CAMDESC();
            cam0.cam_index = -1;
            if(cdPtr != System.IntPtr.Zero)
            {
                cam0 = (JalteVan.CAMDESC)System.Runtime.InteropServices.Marshal.PtrToStructure(cdPtr, typeof(JalteVan.CAMDESC));
            }
            
            // A zero msg pointer is passed on as an empty string rather than null.
            string message = "";
            if(msg.ToInt64() != 0)
            {
                message = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(msg);
            }

            // Runs on the library's thread, like the data callbacks, and the library always gets 0
            // back.
            m_statusCbf(cam0.cam_index, msgType, msgdata1, msgdata2, message);
            return 0; 
        }

        // Create new camdesc and return its sensor id
        public static int connectSensor(string name, string ipAdr, ushort port)
        {
            // At most five slots are used. When the list has five entries and none is free, -1002
            // is returned before any lookup, even for a sensor that is already connected. With a
            // free slot, e.g. [p0, Zero, p2, p3, p4], the call goes on and fills index 1.
            if(m_camDescPtrs != null && m_camDescPtrs.Count == 5 && !m_camDescPtrs.Contains(System.IntPtr.Zero))
            {
                return -1002;
            }
            // getSensorId returns -1 for an unknown name, the id itself for a name with the same
            // ip and port, and 100 plus the id for a known name with a different address.
            int sensorId = getSensorId(name, ipAdr, port); // sensorId same as index in list of camdescs m_camDescPtrs
            // Only unknown or moved sensors get a new description. An exact match skips to the end
            // and returns the existing id without calling the library.
            if (sensorId == -1 || sensorId > 99)
            {
                JalteVan.CAMDESC camd = new JalteVan.CAMDESC();
                // The CAMDESC is filled in managed memory and then copied into this unmanaged
                // block, which the library keeps using. The block belongs to m_camDescPtrs on
                // success and is freed here on failure.
                System.IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(camd) );

                camd.IPAdr = ipAdr;
                camd.name = name;
                // For example, sensorId 102 keeps index 2, while a new sensor with the list [p0,
                // Zero, p2] gets the free index 1 from IndexOf.
                camd.cam_index = sensorId > 99 ? sensorId - 100 : m_camDescPtrs.IndexOf(System.IntPtr.Zero); // a known sensor keeps its index, a new one takes a free one
                // With no free slot, the new sensor goes one past the end, e.g. index 3 for [p0,
                // p1, p2].
                if (camd.cam_index == -1)
                {
                    camd.cam_index = m_camDescPtrs.Count;
                }
                camd.portnum = port;

                // fDeleteOld is false because the block was just allocated and holds no earlier
                // structure to release.
                System.Runtime.InteropServices.Marshal.StructureToPtr(camd, ptr, false); // marshall back
                // For a moved sensor the old entry is released before the new one starts.
                // disconnectSensor finds it by name, frees its block and may trim the list, so the
                // old entry is gone whether or not the start below succeeds.
                if (sensorId > 99)
                {
                    disconnectSensor(name); // the known sensor moves to the new address
                }
                // The library's connection manager receives the new block; on a non-zero result
                // the block is freed again below.
                int res = JalteVan.DRAVANIA_NativeFunctions.SR_API_StartCameraConnectionManagement(ptr);
                
                if (res == 0)
                {
                    // The list may be shorter than cam_index, either because disconnectSensor
                    // trimmed trailing empty slots or because the sensor goes one past the end. It
                    // is padded with Zero up to that index. For example, moving the sensor at
                    // index 2 of [p0, p1, p2] trims the list to [p0, p1]; one Zero is then added
                    // and replaced by the new pointer.
                    while (m_camDescPtrs.Count <= camd.cam_index)
                    {
                        m_camDescPtrs.Add(System.IntPtr.Zero);
                    }
                    // The slot index is the sensor id that every other method receives.
                    m_camDescPtrs[camd.cam_index] = ptr;
                    return camd.cam_index;
                }
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                // Negative native codes are passed through, and any other non-zero result becomes
                // -5.
                if(res < 0)
                {
                    return res;
                }
                return -5;
            }

            // Reached only for an exact match: the id of the sensor that is already connected is
            // returned.
            return sensorId;
        }

        // Remove camera description from list of connected sensors
        public static int disconnectSensor(string sensorName)
        {
            if (m_camDescPtrs != null)
            {
                JalteVan.CAMDESC camd = new JalteVan.CAMDESC();
                // Only occupied slots are read. Each is copied out of native memory to compare
                // names, and only the first sensor with the given name is handled.
                foreach (System.IntPtr ptr in m_camDescPtrs.Where(p => p != System.IntPtr.Zero))
                {
                    camd = (JalteVan.CAMDESC)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, typeof(JalteVan.CAMDESC));

                    if (camd.name == sensorName) // remove
                    {
                        // The library stops managing the connection first. The slot and block are
                        // released only if it returns 0; otherwise the sensor stays in the list.
                        int res = JalteVan.DRAVANIA_NativeFunctions.SR_API_StopCameraConnectionManagement(ptr);
                        if (res == 0)
                        {
                            int id = camd.cam_index;
                            // The slot is set to Zero rather than removed, so the other sensors
                            // keep their index, which is their id.
                            m_camDescPtrs[id] = System.IntPtr.Zero; // the other sensors keep their index, which is their id
                            // The block is freed only after the library has stopped managing it.
                            System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                            // Trailing empty slots are trimmed. For example, removing p2 from [p0,
                            // Zero, p2] leaves [p0], while removing p0 leaves [Zero, Zero, p2]
                            // with its length unchanged.
                            while (m_camDescPtrs.Count > 0 && m_camDescPtrs[m_camDescPtrs.Count - 1] == System.IntPtr.Zero)
                            {
                                m_camDescPtrs.RemoveAt(m_camDescPtrs.Count - 1);
                            }
                            // The method returns straight after changing the list, so the foreach
                            // over it never moves on to another element.
                            return id;
                        }
                        // If stopping fails, the slot and block stay as they were: a negative
                        // native code is passed through, and any other code becomes -5.
                        if(res < 0)
                        {
                            return res;
                        }
                        return -5;
                    }
                }
                // No connected sensor has that name, so -5 is returned.
                return -5;
            }
            // The list is created with the class, so this path is reached only if m_camDescPtrs
            // has been set to null.
            return -1; // nothing to do, error
        }

        // Gets camera id for camera desc defined by name ip and port
        // returns -1 if camera id is not found
        // returns 0-99 for connected cameras
        // returns 100+ for found cameras but without matching ip/port
        private static int getSensorId(string sensorName, string ipAdr, ushort port)
        {
            if (m_camDescPtrs != null)
            {
                JalteVan.CAMDESC camd = new JalteVan.CAMDESC();
                foreach (System.IntPtr ptr in m_camDescPtrs.Where(p => p != System.IntPtr.Zero))
                {
                    // Each slot is copied from native memory to read the name, ip and port that
                    // connectSensor stored there.
                    camd = (JalteVan.CAMDESC)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, typeof(JalteVan.CAMDESC));

                    // Names are compared first, and the first matching name decides the result,
                    // whatever its address.
                    if (camd.name == sensorName)
                    {
                        // Both ip and port must match for the plain id. Otherwise the id is
                        // returned offset by 100, e.g. 103 for slot 3, so that connectSensor can
                        // tell a move apart from a match.
                        if (camd.IPAdr == ipAdr && camd.portnum == port)
                        {
                            return camd.cam_index;
                        }

                        // else sensor found, but different ip/port, return its camera number
                        return (100 + camd.cam_index);
                    }
                }
            }
            // An empty list, or one with no matching name, gives -1.
            return -1;
        }

        // Starts acquisition of camera that has id camnum e.g. after init or after setTCPParameters
        public static int startSensor(int sensorId)
        {
            // An unknown or freed id gives -1 without calling the library. The same guard comes
            // before every per-sensor native call below.
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            return JalteVan.DRAVANIA_NativeFunctions.SR_API_StartCam(ptr);
        }

        // Stops acquisition but doesn't break the connection to Cam
        public static int stopSensor(int sensorId)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            return JalteVan.DRAVANIA_NativeFunctions.SR_API_StopCam(ptr);
        }

        // Returns camdesc pointer from list of camdesc pointers given by index
        private static System.IntPtr getCamdescFromId(int id)
        {
            // Returns Zero for a negative id, an id past the end, or a freed slot, which itself
            // holds Zero. Callers treat Zero as not connected.
            if (m_camDescPtrs != null)
            {
                if (id > -1 && id < m_camDescPtrs.Count)
                {
                    return m_camDescPtrs[id];
                }
                return System.IntPtr.Zero;
            }

            return System.IntPtr.Zero;
        }

        // Frees the native buffers of a call
        private static void freeBuffers(params System.IntPtr[] buffers)
        {
            // Each buffer must come from AllocHGlobal, or from StringToHGlobalAnsi, which is
            // released the same way, and must not be freed again after this call.
            foreach (System.IntPtr buffer in buffers)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
            }
        }

        // Read camera parameters from file
        public static int readCamParsFromFile(string filename)
        {
            // Needs no sensor id: the file name goes straight to the library, and the result code
            // is returned unchanged.
            return JalteVan.DRAVANIA_NativeFunctions.SR_API_ReadCamParsFromFile(filename);
        }

        // send the parameters to the sensor
        public static int sendParsToCam(int sensorId)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            // The sensor is picked by the description pointer looked up from sensorId; the
            // library's code is returned unchanged.
            return JalteVan.DRAVANIA_NativeFunctions.SR_API_SendParsToCam(ptr);
        }

        // update the camera with the passed sw file
        public static int updateCam(int sensorId, System.IntPtr filename /*int* (char* filename)*/)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            // filename is a native pointer that the caller must prepare and free; it is passed on
            // unchanged.
            return JalteVan.DRAVANIA_NativeFunctions.SR_API_Update_Cam(ptr, filename);
        }

        // Change IPADR on cam, temporarily or permanent
        public static int changeIp(int sensorId, System.IntPtr newipadr, ushort newport)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            // newipadr is likewise a caller-owned native pointer. The CAMDESC kept in
            // m_camDescPtrs is not updated here.
            return JalteVan.DRAVANIA_NativeFunctions.SR_API_ChangeIp(ptr, newipadr, newport);
        }

        // Get Mac Address of Cam
        public static int getMACAdr(int sensorId, ref string macAdr)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            // The buffer holds MACSIZE bytes. Its content is copied and converted even when res
            // reports an error.
            System.IntPtr mac = System.Runtime.InteropServices.Marshal.AllocHGlobal(Constants.MACSIZE);
            int res = JalteVan.DRAVANIA_NativeFunctions.SR_API_GetMACAdr(ptr, mac);
            byte[] byteArray = new byte[Constants.MACSIZE];
            System.Runtime.InteropServices.Marshal.Copy(mac, byteArray, 0, Constants.MACSIZE);
            // BitConverter.ToString prints each byte as two hex digits joined by hyphens; e.g. the
            // bytes 0x00, 0x1A, 0x2B give "00-1A-2B".
            macAdr = System.BitConverter.ToString(byteArray);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(mac);
            return res;
        }

        // Get serial number of Cam
        public static int getSerial(int sensorId, ref string serial)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            System.IntPtr serPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(Constants.SERIALSIZE);
            int res = JalteVan.DRAVANIA_NativeFunctions.SR_API_GetSerial(ptr, serPtr);
            byte[] byteArray = new byte[Constants.SERIALSIZE];
            System.Runtime.InteropServices.Marshal.Copy(serPtr, byteArray, 0, Constants.SERIALSIZE);
            // Only the first five bytes are used, each written in decimal and joined by hyphens;
            // e.g. bytes 1, 2, 30, 4, 5 give "1-2-30-4-5". SERIALSIZE must be at least 5.
            serial = byteArray[0].ToString() + "-" + byteArray[1].ToString() + "-" + byteArray[2].ToString() + "-" + byteArray[3].ToString() + "-" + byteArray[4].ToString();
            System.Runtime.InteropServices.Marshal.FreeHGlobal(serPtr);

            return res;
        }

        // Retrieve versions 
        public static int getSwVersion(int sensorId, ref string swVersion)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            // The native call fills a software buffer and a hardware buffer together, so both are
            // allocated even though only sw is read here. getHwVersion does the same and keeps hw.
            System.IntPtr sw = System.Runtime.InteropServices.Marshal.AllocHGlobal(Constants.CAMVERSIONSIZE);
            System.IntPtr hw = System.Runtime.InteropServices.Marshal.AllocHGlobal(Constants.CAMVERSIONSIZE);

            int res = JalteVan.DRAVANIA_NativeFunctions.SR_API_GetCamVersions(ptr, sw, hw);
            // Read before the buffers are freed. The text must end with a zero byte within
            // CAMVERSIONSIZE bytes.
            swVersion = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(sw);
            freeBuffers(sw, hw);

            return res;
        }

        // Retrieve versions 
        public static int getHwVersion(int sensorId, ref string hwVersion)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            System.IntPtr sw = System.Runtime.InteropServices.Marshal.AllocHGlobal(Constants.CAMVERSIONSIZE);
            System.IntPtr hw = System.Runtime.InteropServices.Marshal.AllocHGlobal(Constants.CAMVERSIONSIZE);

            int res = JalteVan.DRAVANIA_NativeFunctions.SR_API_GetCamVersions(ptr, sw, hw);
            // Mirror of getSwVersion: the same native call, keeping the hardware string instead.
            hwVersion = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(hw);
            freeBuffers(sw, hw);

            return res;
        }

        // Retrieve sensor type
        public static int getSensorType(int sensorId, ref string partNumber)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            // CAMVERSIONSIZE is also used as the size of the part number buffer.
            System.IntPtr part = System.Runtime.InteropServices.Marshal.AllocHGlobal(Constants.CAMVERSIONSIZE);
            int res = JalteVan.DRAVANIA_NativeFunctions.SR_API_GetSensorType(ptr, part);
            partNumber = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(part);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(part);

            return res;
        }

        // Get Sensor size
        public static int getSensorSize(int sensorId, ref int width, ref int height)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            // Each output int gets its own native buffer for the library to write to.
            System.IntPtr w = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
            System.IntPtr h = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
            int res = JalteVan.DRAVANIA_NativeFunctions.SR_API_GetSensorSize(ptr, w, h);
            // Outputs are set only on success. On error, width and height keep the caller's
            // values.
            if (res == 0)
            {
                width = System.Runtime.InteropServices.Marshal.ReadInt32(w);
                height = System.Runtime.InteropServices.Marshal.ReadInt32(h);
            }
            freeBuffers(w, h);
            return res;
        }

        // Get Sensor center position
        public static int getSensorCenterPosition(int sensorId, ref int centerX, ref int centerY)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            // Same pattern as getSensorSize: two int buffers, read only when res is 0.
            System.IntPtr x = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
            System.IntPtr y = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
            int res = JalteVan.DRAVANIA_NativeFunctions.SR_API_GetSensorCenterPosition(ptr, x, y);
            if (res == 0)
            {
                centerX = System.Runtime.InteropServices.Marshal.ReadInt32(x);
                centerY = System.Runtime.InteropServices.Marshal.ReadInt32(y);
            }
            freeBuffers(x, y);
            return res;
        }

        // Laser setter
        public static int setLaser(int sensorId, int pulse_mode, int external_mode, int enable, int power)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            
            // The four laser values are passed unchanged, and no range is checked on this side.
            return JalteVan.DRAVANIA_NativeFunctions.SR_API_SetLaser(ptr, pulse_mode, external_mode, enable, power);
        }

        // Library Command: SensorControl SetOutput
        public static int setOutput(int sensorId, int channel, int val)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }

            // channel and val go to the library unchanged.
            return JalteVan.DRAVANIA_NativeFunctions.SR_API_SetOutput(ptr, channel, val);
        }

        // Library Command: SensorControlGetInput
        public static int getInput(int sensorId, int channel, ref int val)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }

            // A single native int receives the input state.
            System.IntPtr inputVal = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));

            int res = JalteVan.DRAVANIA_NativeFunctions.SR_API_GetInput(ptr, channel, inputVal);

            // val is written only on success and otherwise keeps the caller's value.
            if (res == 0)
            {
                val = System.Runtime.InteropServices.Marshal.ReadInt32(inputVal);
            }

            System.Runtime.InteropServices.Marshal.FreeHGlobal(inputVal);
            return res;
        }

        // Exposure setter
        public static int setExposure(int sensorId, int enableDoubleExpo, int expo_small, int expo_large)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            // The second native argument is always 0 here, as it is in every call in this class
            // that takes that parameter.
            return JalteVan.DRAVANIA_NativeFunctions.SR_API_SetExposure(ptr, 0, enableDoubleExpo, expo_small, expo_large);
        }

        // Trigger setter
        public static int setTrigger(int sensorId, int mode, int source, int edge, int outputselect, int trigfrq, int trigcnt, int trigoffset)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            // All seven trigger values are passed unchanged after the fixed 0.
            return JalteVan.DRAVANIA_NativeFunctions.SR_API_SetTrigger(ptr, 0, mode, source, edge, outputselect, trigfrq, trigcnt, trigoffset);
        }

        // Image Height setter
        public static int setImager(int sensorId, int startx, int starty, int width, int height, int gainEnable, int gain)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            // The window and gain values are passed unchanged; getImager reads them back in the
            // same order.
            return JalteVan.DRAVANIA_NativeFunctions.SR_API_SetImager(ptr, 0, startx, starty, width, height, gainEnable, gain);
        }

        // set ReadInput
        private static int setReadInput(int sensorId, ref int active, ref int condition)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            // The inputs are copied into native ints because the library takes pointers. They are
            // not read back, so active and condition are unchanged on return even though they are
            // ref.
            System.IntPtr act = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
            System.IntPtr cond = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
            System.Runtime.InteropServices.Marshal.WriteInt32(act, active);
            System.Runtime.InteropServices.Marshal.WriteInt32(cond, condition);
            int res = JalteVan.DRAVANIA_NativeFunctions.SR_API_SetReadInput(ptr, 0, act, cond);
            freeBuffers(act, cond);
            return res;
        }

        // Image Height getter
        public static int getImager(int sensorId, ref int startx, ref int starty, ref int width, ref int height, ref int gainEnable, ref int gain)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            System.IntPtr sx = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
            System.IntPtr sy = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
            System.IntPtr w = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
            System.IntPtr h = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
            System.IntPtr ge = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
            System.IntPtr gv = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
            // Six int buffers are filled in the same order as the parameters of setImager.
            int res = JalteVan.DRAVANIA_NativeFunctions.SR_API_GetImager(ptr, 0, sx, sy, w, h, ge, gv);
            // All six outputs are copied only on success and otherwise keep the caller's values.
            if (res == 0)
            {
                startx = System.Runtime.InteropServices.Marshal.ReadInt32(sx);
                starty = System.Runtime.InteropServices.Marshal.ReadInt32(sy);
                width = System.Runtime.InteropServices.Marshal.ReadInt32(w);
                height = System.Runtime.InteropServices.Marshal.ReadInt32(h);
                gainEnable = System.Runtime.InteropServices.Marshal.ReadInt32(ge);
                gain = System.Runtime.InteropServices.Marshal.ReadInt32(gv);
            }
            freeBuffers(sx, sy, w, h, ge, gv);
            return res;
        }

        // Exposure getter
        public static int getExposure(int sensorId, ref int enableDoubleExpo, ref int expo_small, ref int expo_large)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            System.IntPtr expos = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
            System.IntPtr expol = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
            System.IntPtr ede = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
            // The argument order differs from this method's: the native call takes the enable flag
            // first, then the small and large exposure.
            int res = JalteVan.DRAVANIA_NativeFunctions.SR_API_GetExposure(ptr, 0, ede, expos, expol);
            if (res == 0)
            {
                expo_small = System.Runtime.InteropServices.Marshal.ReadInt32(expos);
                expo_large = System.Runtime.InteropServices.Marshal.ReadInt32(expol);
                enableDoubleExpo = System.Runtime.InteropServices.Marshal.ReadInt32(ede);
            }
            freeBuffers(expos, expol, ede);
            return res;
        }

        // Trigger getter
        public static int getTrigger(int sensorId, ref int mode, ref int source, ref int edge, ref int outputselect, ref int trigfrq, ref int trigcnt, ref int trigoffset)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            System.IntPtr m = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
            System.IntPtr s = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
            System.IntPtr e = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
            System.IntPtr os = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
            System.IntPtr tf = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
            System.IntPtr tc = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
            System.IntPtr to = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));

            // Seven int buffers in the same order as the parameters of setTrigger, read back only
            // on success.
            int res = JalteVan.DRAVANIA_NativeFunctions.SR_API_GetTrigger(ptr, 0, m, s, e, os, tf, tc, to);
            if (res == 0)
            {
                mode = System.Runtime.InteropServices.Marshal.ReadInt32(m);
                source = System.Runtime.InteropServices.Marshal.ReadInt32(s);
                edge = System.Runtime.InteropServices.Marshal.ReadInt32(e);
                outputselect = System.Runtime.InteropServices.Marshal.ReadInt32(os);
                trigfrq = System.Runtime.InteropServices.Marshal.ReadInt32(tf);
                trigcnt = System.Runtime.InteropServices.Marshal.ReadInt32(tc);
                trigoffset = System.Runtime.InteropServices.Marshal.ReadInt32(to);
            }
            freeBuffers(m, s, e, os, tf, tc, to);
            return res;
        }

        //read ReadInput
        private static int getReadInput(int sensorId, System.IntPtr active, System.IntPtr condition)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            // active and condition are native pointers owned by the caller.
            return JalteVan.DRAVANIA_NativeFunctions.SR_API_GetReadInput(ptr, 0, active, condition);
        }

        // Calculate world coordinates from a profile
        public static int createWorldData(int sensorId, int startX, int width, System.IntPtr profil, ref DRAVANIA.SR_3DPOINT[] world)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            DRAVANIA.SR_3DPOINT point = new DRAVANIA.SR_3DPOINT();
            // Holds width points. SR_3DPOINT is three floats, so Marshal.SizeOf gives 12, and
            // width 1280 needs 15,360 bytes.
            System.IntPtr pWorld = System.Runtime.InteropServices.Marshal.AllocHGlobal(width * System.Runtime.InteropServices.Marshal.SizeOf(point));
            // Only the first element is initialised; the rest of the block is left as allocated.
            System.Runtime.InteropServices.Marshal.StructureToPtr(point, pWorld, false);
            int res = JalteVan.DRAVANIA_NativeFunctions.SR_API_CreateWorldData(ptr, startX, width, profil, pWorld);
            if (res == 0)
            {
                for (int i = 0; i < width; i++)
                {
                    // Point i is read at byte offset i * 12, e.g. the eleventh point (i = 10) at
                    // offset 120. world must hold at least width elements, and it is filled only
                    // when res is 0.
                    world[i] = (SR_3DPOINT)Marshal.PtrToStructure(pWorld + i * Marshal.SizeOf(point), typeof(SR_3DPOINT));
                }
            }
            // The world buffer is freed on both paths, and profil stays owned by the caller.
            Marshal.FreeHGlobal(pWorld);
            return res;
        }

        /// <summary>
        /// Copies len world points and len intensities into native buffers, calls
        /// SR_API_RemapWorldToMatrix with the range, offsetZ and scaleZ, and on success copies len
        /// shorts of each result into iS and zS. world, intens, iS and zS must each hold at least
        /// len elements.
        /// </summary>
        public static int remapWorldToMatrix(ref DRAVANIA.SR_3DPOINT[] world, ref short[] intens, int len, float range_start, float range_end, ref short[] iS, ref short[] zS, float offsetZ, float scaleZ)
        {
            DRAVANIA.SR_3DPOINT point = new DRAVANIA.SR_3DPOINT();
            // len * 2 bytes holds len shorts; e.g. len 640 needs 1,280 bytes.
            System.IntPtr pIntens = System.Runtime.InteropServices.Marshal.AllocHGlobal(len * 2);
            Marshal.Copy(intens, 0, pIntens, len);
            System.IntPtr pWorld = System.Runtime.InteropServices.Marshal.AllocHGlobal(len * System.Runtime.InteropServices.Marshal.SizeOf(point));

            System.Runtime.InteropServices.Marshal.StructureToPtr(world[0], pWorld, false);
            for (int i = 0; i < len; i++)
            {
                // Each point is written at its own 12-byte offset, so the native side sees a
                // packed array of len points.
                Marshal.StructureToPtr(world[i], pWorld + i * Marshal.SizeOf(typeof(SR_3DPOINT)), false);
            }
            // Two result buffers of len shorts each, one for intensity and one for z.
            System.IntPtr iScalPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(len * 2);
            System.IntPtr zScalPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(len * 2);

            int res = JalteVan.DRAVANIA_NativeFunctions.SR_API_RemapWorldToMatrix(pWorld, pIntens, len, range_start, range_end, iScalPtr, zScalPtr, offsetZ, scaleZ);

            // Results are copied only on success. On error, iS and zS keep their previous
            // contents.
            if (res == 0)
            {
                for (int i = 0; i < len; i++)
                {
                    Marshal.Copy(zScalPtr, zS, 0, len);
                    Marshal.Copy(iScalPtr, iS, 0, len);
                }
            }
            // All four native buffers are freed whatever res was.
            freeBuffers(pIntens, pWorld, iScalPtr, zScalPtr);
            return res;
        }

        // Calculate the image coordinates of a world point
        public static int WorldToImage(int sensorId, ref DRAVANIA.SR_3DPOINT point, ref int imgX, ref int imgY)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            System.IntPtr pointer = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(point));
            // fDeleteOld is false because the block is new.
            System.Runtime.InteropServices.Marshal.StructureToPtr(point, pointer, false); // marshall back
            System.IntPtr x = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
            System.IntPtr y = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
            
            int res = JalteVan.DRAVANIA_NativeFunctions.SR_API_WorldToImage(ptr, pointer, x, y);
            // Unlike getSensorSize, the outputs are read whatever res is.
            imgX = System.Runtime.InteropServices.Marshal.ReadInt32(x);
            imgY = System.Runtime.InteropServices.Marshal.ReadInt32(y);
            freeBuffers(pointer, x, y);
            return res;
        }

        // Read LUT info file
        public static int readLutInfoFile(int sensorId, System.IntPtr DateiPfad, System.IntPtr infoLut)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            // DateiPfad and infoLut are native pointers that the caller allocates and frees.
            return JalteVan.DRAVANIA_NativeFunctions.SR_API_ReadLutInfoFile(ptr, DateiPfad, infoLut);
        }

        // Load LUT from file
        public static int loadLutFromFile(int sensorId, string DateiPfad)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            // The path is converted to a zero-terminated ANSI copy in native memory. freeBuffers
            // releases it together with the info buffer.
            System.IntPtr filename = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(DateiPfad);
            // A 1024-byte buffer is passed to the library and then freed without being read.
            System.IntPtr info = System.Runtime.InteropServices.Marshal.AllocHGlobal(1024);
            int res = JalteVan.DRAVANIA_NativeFunctions.SR_API_LoadLutFromFile(ptr, filename, info);
            freeBuffers(filename, info);
            return res;
        }

        // Save LUT to file
        private static int saveLutToFile(int sensorId, System.IntPtr DateiPfad, System.IntPtr info)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            // Private pass-through with caller-owned path and info pointers.
            return JalteVan.DRAVANIA_NativeFunctions.SR_API_SaveLutToFile(ptr, DateiPfad, info);
        }

        // Get error as readable string
        public static int getErrorString(int error_code, ref string error_string)
        {
            System.IntPtr error = new System.IntPtr();
            // Like getAPIVersion, the library returns a pointer to its own string. It is copied
            // and not freed, and no sensor is needed.
            int res = JalteVan.DRAVANIA_NativeFunctions.SR_API_GetErrorString(error_code, ref error);
            error_string = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(error);

            return res;
        }

        // Return data of module at position given by index
        private static int getModule(int sensorId, int rowNum, System.IntPtr name, System.IntPtr methodName, System.IntPtr methodCode, System.IntPtr nextName, System.IntPtr inst, System.IntPtr numModule)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            // All module pointers are owned by the caller and passed through unchanged.
            return JalteVan.DRAVANIA_NativeFunctions.SR_API_GetModule(ptr, rowNum, name, methodName, methodCode, nextName, inst, numModule);
        }

        // Set pointer to next module of module at position rowNum
        private static int setModule(int sensorId, int rowNum, System.IntPtr nextName)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            // rowNum and nextName go to the library unchanged.
            return JalteVan.DRAVANIA_NativeFunctions.SR_API_SetModule(ptr, rowNum, nextName);
        }

        // Get profile packet size and number of profiles to generate sensordata
        public static int GetParamProfile(int sensorId, ref int packetSize, ref int numOfProfiles)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            System.IntPtr packs = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
            System.IntPtr nums = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));

            // The fixed 0 appears here too, followed by the two int buffers.
            int res = JalteVan.DRAVANIA_NativeFunctions.SR_API_GetParamProfile(ptr, 0, packs, nums);
            // Both values are read whatever res is, before the buffers are freed.
            packetSize = System.Runtime.InteropServices.Marshal.ReadInt32(packs);
            numOfProfiles = System.Runtime.InteropServices.Marshal.ReadInt32(nums);
            freeBuffers(packs, nums);
            return res;
        }

        // Set profile packet size and number of profiles to generate sensordata
        public static int SetParamProfile(int sensorId, int packetSize, int numOfProfiles)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }

            // Values are passed unchanged; GetParamProfile reads them back.
            return JalteVan.DRAVANIA_NativeFunctions.SR_API_SetParamProfile(ptr, 0, packetSize, numOfProfiles);
        }

        // Get product name like RLC01
        public static int getSensorName(int sensorId, ref string productName)
        {
            System.IntPtr ptr = getCamdescFromId(sensorId);
            if (ptr == System.IntPtr.Zero)
            {
                return -1;
            }
            // CAMVERSIONSIZE is reused as the size of the name buffer.
            System.IntPtr prodName = System.Runtime.InteropServices.Marshal.AllocHGlobal(Constants.CAMVERSIONSIZE);
            int res = JalteVan.DRAVANIA_NativeFunctions.SR_API_GetSensorName(ptr, prodName);

            // Read before the buffer is freed, so the name must end with a zero byte within that
            // size.
            productName = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(prodName);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(prodName);
            return res;
        }

        // Get camera index
        public static int getCamIndex(int sensorId)
        {
            if (m_camDescPtrs != null)
            {
                JalteVan.CAMDESC camd = new JalteVan.CAMDESC();
                // Same bounds and free-slot check as getCamdescFromId, but a bad id gives -1002
                // instead of -1.
                if (sensorId > -1 && sensorId < m_camDescPtrs.Count && m_camDescPtrs[sensorId] != System.IntPtr.Zero)
                {
                    camd = (JalteVan.CAMDESC)System.Runtime.InteropServices.Marshal.PtrToStructure(m_camDescPtrs[sensorId], typeof(JalteVan.CAMDESC));

                    // connectSensor set cam_index to the slot index, so for a valid id this
                    // returns sensorId itself.
                    return camd.cam_index;
                }
                return -1002;
            }
            return -1;
        }

        // Get camera name
        public static int getName(int sensorId, ref string name)
        {
            // An empty list gives -1, and a bad id with a non-empty list gives -1002.
            if (m_camDescPtrs.Count > 0)
            {
                JalteVan.CAMDESC camd = new JalteVan.CAMDESC();
                if (sensorId > -1 && sensorId < m_camDescPtrs.Count && m_camDescPtrs[sensorId] != System.IntPtr.Zero)
                {
                    camd = (JalteVan.CAMDESC)System.Runtime.InteropServices.Marshal.PtrToStructure(m_camDescPtrs[sensorId], typeof(JalteVan.CAMDESC));
                    // A description without a name gives -1, and name is left unchanged.
                    if (camd.name != null)
                    {
                        name = camd.name;
                        return 0;
                    }
                    return -1;
                }
                else
                {
                    return -1002;
                }
            }
            return -1;
        }

        // Get camera ip adress
        public static int getIp(int sensorId, ref string ipAdr)
        {
            // Same id checks and codes as getName.
            if (m_camDescPtrs.Count > 0)
            {
                JalteVan.CAMDESC camd = new JalteVan.CAMDESC();
                if (sensorId > -1 && sensorId < m_camDescPtrs.Count && m_camDescPtrs[sensorId] != System.IntPtr.Zero)
                {
                    camd = (JalteVan.CAMDESC)System.Runtime.InteropServices.Marshal.PtrToStructure(m_camDescPtrs[sensorId], typeof(JalteVan.CAMDESC));
                    // ipAdr is set only when the stored address is present, and the call then
                    // returns 0.
                    if (camd.IPAdr != null)
                    {
                        ipAdr = camd.IPAdr;
                        return 0;
                    }
                    return -1;
                }
                else
                {
                    return -1002;
                }
            }
            return -1;
        }

        // Get camera TCP portnum
        public static int getPortNum(int sensorId)
        {
            // Same id checks as the other CAMDESC readers: -1 for an empty list, -1002 for a bad
            // id.
            if (m_camDescPtrs.Count > 0)
            {
                JalteVan.CAMDESC camd = new JalteVan.CAMDESC();
                if (sensorId > -1 && sensorId < m_camDescPtrs.Count && m_camDescPtrs[sensorId] != System.IntPtr.Zero)
                {
                    camd = (JalteVan.CAMDESC)System.Runtime.InteropServices.Marshal.PtrToStructure(m_camDescPtrs[sensorId], typeof(JalteVan.CAMDESC));
                    // The port is a ushort, so a valid result lies in 0 to 65535 and any negative
                    // result is an error code.
                    return camd.portnum;
                }
                return -1002;
            }
            return -1;
        }

        // Get connection state
        public static int getConnectionState(int sensorId)
        {
            if (m_camDescPtrs.Count > 0)
            {
                JalteVan.CAMDESC camd = new JalteVan.CAMDESC();
                if (sensorId > -1 && sensorId < m_camDescPtrs.Count && m_camDescPtrs[sensorId] != System.IntPtr.Zero)
                {
                    // Each call copies the CAMDESC anew from native memory, so the value reflects
                    // the block at that moment.
                    camd = (JalteVan.CAMDESC)System.Runtime.InteropServices.Marshal.PtrToStructure(m_camDescPtrs[sensorId], typeof(JalteVan.CAMDESC));
                    return camd.connectionstate;
                }
                return -1002;
            }
            return -1;
        }

        // Get LaserEnableStatus 
        public static int getLaserEnableStatus(int sensorId)
        {
            if (m_camDescPtrs.Count > 0)
            {
                JalteVan.CAMDESC camd = new JalteVan.CAMDESC();
                if (sensorId > -1 && sensorId < m_camDescPtrs.Count && m_camDescPtrs[sensorId] != System.IntPtr.Zero)
                {
                    // Read from a fresh copy of the native description, like the other status
                    // getters.
                    camd = (JalteVan.CAMDESC)System.Runtime.InteropServices.Marshal.PtrToStructure(m_camDescPtrs[sensorId], typeof(JalteVan.CAMDESC));
                    return camd.laser_status;
                }
                return -1002;
            }
            return -1;
        }

        // Get LaserLightStatus - when laser is enabled but due to temp no laser is glowing
        public static int getLaserLightStatus(int sensorId)
        {
            if (m_camDescPtrs.Count > 0)
            {
                JalteVan.CAMDESC camd = new JalteVan.CAMDESC();
                if (sensorId > -1 && sensorId < m_camDescPtrs.Count && m_camDescPtrs[sensorId] != System.IntPtr.Zero)
                {
                    // Also read from a fresh copy, separate from laser_status.
                    camd = (JalteVan.CAMDESC)System.Runtime.InteropServices.Marshal.PtrToStructure(m_camDescPtrs[sensorId], typeof(JalteVan.CAMDESC));
                    return camd.laserlight;
                }
                return -1002;
            }
            return -1;
        }

        // Get sensor fps (profiles per second no matter whether imaged or references)
        public static int getFps(int sensorId)
        {
            if (m_camDescPtrs.Count > 0)
            {
                JalteVan.CAMDESC camd = new JalteVan.CAMDESC();
                if (sensorId > -1 && sensorId < m_camDescPtrs.Count && m_camDescPtrs[sensorId] != System.IntPtr.Zero)
                {
                    // The value comes straight from the description; nothing is computed here.
                    camd = (JalteVan.CAMDESC)System.Runtime.InteropServices.Marshal.PtrToStructure(m_camDescPtrs[sensorId], typeof(JalteVan.CAMDESC));
                    return camd.fps;
                }
                return -1002;
            }
            return -1;
        }

        // Get sensor Tranfer Rate per sec
        public static int getTps(int sensorId)
        {
            if (m_camDescPtrs.Count > 0)
            {
                JalteVan.CAMDESC camd = new JalteVan.CAMDESC();
                if (sensorId > -1 && sensorId < m_camDescPtrs.Count && m_camDescPtrs[sensorId] != System.IntPtr.Zero)
                {
                    // Read the same way as fps, from the same fresh copy.
                    camd = (JalteVan.CAMDESC)System.Runtime.InteropServices.Marshal.PtrToStructure(m_camDescPtrs[sensorId], typeof(JalteVan.CAMDESC));
                    return camd.tps;
                }
                return -1002;
            }
            return -1;
        }

        // Get sensor temperature
        public static float getTemp(int sensorId)
        {
            if (m_camDescPtrs.Count > 0)
            {
                JalteVan.CAMDESC camd = new JalteVan.CAMDESC();
                if (sensorId > -1 && sensorId < m_camDescPtrs.Count && m_camDescPtrs[sensorId] != System.IntPtr.Zero)
                {
                    camd = (JalteVan.CAMDESC)System.Runtime.InteropServices.Marshal.PtrToStructure(m_camDescPtrs[sensorId], typeof(JalteVan.CAMDESC));
                    // Errors come back as the floats -1002 and -1.
                    return camd.Temp;
                }
                return -1002;
            }
            return -1;
        }

        // Get running state
        public static int isRunning(int sensorId)
        {
            if (m_camDescPtrs.Count > 0)
            {
                JalteVan.CAMDESC camd = new JalteVan.CAMDESC();
                if (sensorId > -1 && sensorId < m_camDescPtrs.Count && m_camDescPtrs[sensorId] != System.IntPtr.Zero)
                {
                    camd = (JalteVan.CAMDESC)System.Runtime.InteropServices.Marshal.PtrToStructure(m_camDescPtrs[sensorId], typeof(JalteVan.CAMDESC));
                    // The running field is returned as stored, with -1002 or -1 for a bad id or an
                    // empty list.
                    return camd.running;
                }
                return -1002;
            }
            return -1;
        }
        #endregion
    }
}
