using System;
using System.Collections.Generic;
using System.Linq;
using JalteVan;
using System.Runtime.InteropServices;
using SR_Result = System.Int32;
using SR_HANDLE = System.IntPtr;
using tCamDesc = System.IntPtr;


namespace SyreLor
{
    public class DRAVANIA
    {
        #region constants
        /// <summary>
        /// MAXIMAGERWIDTH * MAXLIVELINES bounds the size of one live frame, and MAXIMAGERWIDTH *
        /// MAXNUMLINES sizes the shared short buffer.
        /// </summary>
        private const int MAXIMAGERWIDTH = 1204;
        private const int MAXNUMLINES = 99999;
        private const int MAXLIVELINES = 9600;

        /// <summary>
        /// Exposes the JalteVan constants under DRAVANIA.Constants without adding any.
        /// </summary>
        public class Constants : JalteVan.DRAVANIA_Constants
        {
        }
        #endregion

        #region Definitions
        /// <summary>
        /// The list index is the sensor ID. IntPtr.Zero marks a free slot. Every other entry is an
        /// AllocHGlobal block holding a CAMDESC that is also handed to native code, and it is freed
        /// only in disconnectSensor.
        /// </summary>
        private static List<tCamDesc> m_camDescPtrs = new List<tCamDesc>();

        /// <summary>
        /// data holds 1204 * 99999 = 120,398,796 shorts, about 240 MB. liveData holds 1204 * 9600 =
        /// 11,558,400 bytes. Both are allocated once when the type initialises. Only callBackLive
        /// writes them, and it uses at most liveData.Length entries of data.
        /// </summary>
        private static short[] data = new short[MAXIMAGERWIDTH * MAXNUMLINES];
        private static byte[] liveData = new byte[MAXIMAGERWIDTH * MAXLIVELINES];

        /// <summary>
        /// These wrapper delegates live in static fields because
        /// Marshal.GetFunctionPointerForDelegate does not keep a delegate alive. The native side
        /// holds the pointer after registration, and a collected delegate would leave it calling
        /// into released memory. Every registration hands out a pointer to one of these same four
        /// instances.
        /// </summary>
        private static DRAVANIA_NativeFunctions.Del_MESSAGEHandler   MSGHandler  = new DRAVANIA_NativeFunctions.Del_MESSAGEHandler(MESSAGEHandler);
        private static DRAVANIA_NativeFunctions.CBUserFunction       CB_Live     = new DRAVANIA_NativeFunctions.CBUserFunction(callBackLive);
        private static DRAVANIA_NativeFunctions.CBUserFunctionExtData CB_extData = new DRAVANIA_NativeFunctions.CBUserFunctionExtData(callBackProfileExt);
        private static DRAVANIA_NativeFunctions.CBUserFunctionDefault CB_default = new DRAVANIA_NativeFunctions.CBUserFunctionDefault(callBackDefault);

        public static CBFunc m_userCbf1;
        public static CBFunc m_userCbf2;
        public static CBFunc m_userCbf;
        public static CBFuncExtData m_userCbfextd1;
        public static CBFuncDefaultMode m_userCbfdefault;

        /// <summary>
        /// A point in world coordinates.
        /// </summary>
        public struct SR_3DPOINT
        {
            /// <summary>
            /// Field order and types define the 12-byte layout of three floats that the native
            /// world-data calls read and write. Adding or reordering fields changes every buffer
            /// size derived from Marshal.SizeOf below.
            /// </summary>
            public float x;
            public float y;
            public float z;
        }

        /// <summary>
        /// A delegate that is called on changes in status.
        /// </summary>
        /// <param name="sensorId">Sensor ID, -1 if the message is not related to a sensor.</param>
        /// <param name="msgType">Type of the message.</param>
        /// <param name="msgdata1">First message data value.</param>
        /// <param name="msgdata2">Second message data value.</param>
        /// <param name="msg">Message text.</param>
        public delegate int StatusCB(int sensorId, int msgType, int msgdata1, int msgdata2, string msg);

        /// <summary>
        /// A delegate that can be registered as callback for profiles, intensity images or
        /// laser sectioning images and will be called as soon as the requested data is available.
        /// </summary>
        /// <param name="sensorId">Sensor ID, can be distinguished using SR_API_Register_Camera, it gives the camdesc pointer.</param>
        /// <param name="dattyp">Type of the data, must be one of the following constants:
        ///                      SR_STUD_PROFILE = 0x00000001
        ///                      SR_STUD_INTENSITIES = 0x00000002
        ///                      SR_STUD_INTENS(ITIES)+LLT   = (SR_STUD_PROFILE + SR_STUD_INTENSITIES)
        ///                      SR_STUD_LIVE = 0x00000008
        ///                      SR_STUD_M64 = 0x00000019
        ///                      SR_ERROR = (SR_STUD_PROFILE + SR_STUD_INTENSITIES + 0x00000004).
        /// </param>
        /// <param name="startX">For each partial profile the startX position in the matrix.</param>
        /// <param name="height">The height of the data matrix (only zero for dattyp == SR_ERROR).</param>
        /// <param name="width">The width of the data matrix; in case of laser sectioning image it is width/2.</param>
        /// <param name="data">A pointer to the requested data, the kind of data automatically can be decided by the type passed by dattyp.
        ///                    If dattyp == SR_ERROR, this pointer contains a pointer to the error string.</param>
        public delegate int CBFunc(int sensorId, int dattyp, int startX, int height, int width, ref short[] data);

        /// <summary>
        /// A delegate used by callback registration function registerUserCB defining
        /// prototype of the function for callback handling in default mode.
        /// </summary>
        /// <param name="sensorId">Sensor ID, can be distinguished using SR_API_Register_Camera, it gives the camdesc pointer.</param>
        /// <param name="dattyp">Type of the data, must be one of the following constants:
        ///                      SR_STUD_PROFILE = 0x00000001
        ///                      SR_STUD_INTENSITIES = 0x00000002
        ///                      SR_STUD_INTENS(ITIES)+LLT   = (SR_STUD_PROFILE + SR_STUD_INTENSITIES)
        ///                      SR_STUD_LIVE = 0x00000008
        ///                      SR_STUD_M64 = 0x00000019
        ///                      SR_ERROR = (SR_STUD_PROFILE + SR_STUD_INTENSITIES + 0x00000004).
        /// </param>
        /// <param name="startX">For each partial profile the startX position in the matrix.</param>
        /// <param name="height">The height of the data matrix or image; note: if an error occurs, then height shall also exactly be 0 
        ///                      and dattype == SR_ERROR</param>
        /// <param name="width">The width of the data matrix or image; note: if an error occurs, then width shall also exactly be 0 
        ///                      and dattype == SR_ERROR</param>
        /// <param name="profile">The profile. It is only filled if dattype is SR_STUD_PROFILE or contains it.</param>
        /// <param name="intensity">The intensities. It is only filled if dattype is SR_STUD_INTENSITIES or contains it.</param>
        /// <param name="llt">The llt data; it is only filled, if dattype contains SR_STUD_LTT. Mode can be set with SR_API_CommandString("SET_LASER_SECTIONING_MODE(L)_HMAX_AND_THICKNESS/MAXIMUM_ZONE_WIDTH"), 
        ///                   where (L) is 1 or 2. Use SR_API_DecodeZoneWidths to decode the values.</param>
        /// <param name="numExtData">Length of the extended data stream.</param>
        /// <param name="extData">The extended data in a customer specific structure of 32 Bits per stream element 
        ///                       (please refer to the corresponding extension description for the given extended data format).</param>
        public delegate int CBFuncDefaultMode(int sensorId, int dattyp, int startX, int height, int width, ref short[] profile, ref short[] intensity, ref short[] llt, int numExtData, ref int[] extData);

        /// <summary>
        /// A delegate used by callback registration function registerUserCB defining
        /// prototype of the function for callback handling with extended data stream.
        /// </summary>
        /// <param name="sensorId">Sensor ID, can be distinguished using SR_API_Register_Camera, it gives the camdesc pointer.</param>
        /// <param name="dattyp">Type of the data, must be one of the following constants:
        ///                      SR_STUD_PROFILE = 0x00000001
        ///                      SR_STUD_INTENSITIES = 0x00000002
        ///                      SR_STUD_INTENS(ITIES)+LLT   = (SR_STUD_PROFILE + SR_STUD_INTENSITIES)
        ///                      SR_STUD_LIVE = 0x00000008
        ///                      SR_STUD_M64 = 0x00000019
        ///                      SR_ERROR = (SR_STUD_PROFILE + SR_STUD_INTENSITIES + 0x00000004).
        /// </param>
        /// <param name="startX">For each partial profile the startX position in the matrix.</param>
        /// <param name="height">The height of the data matrix or image; note: if an error occurs, then height shall also exactly be 0 
        ///                      and dattype == SR_ERROR</param>
        /// <param name="width">The width of the data matrix or image; note: if an error occurs, then width shall also exactly be 0 
        ///                      and dattype == SR_ERROR</param>
        /// <param name="data">The data as before</param>
        /// <param name="extDataLen">Data length of the extended data stream.</param>
        /// <param name="extData">The extended data in independent of the stream format. Convert to customer specific data structure if needed.</param>
        public delegate int CBFuncExtData(int sensorId, int dattyp, int startX, int height, int width, ref short[] data, int extDataLen, ref short[] extData);
        #endregion

        #region static Callback dynamic registration functions
        /// <summary>
        /// Function to register the application's callback function, only with CBFunc (standard conform) - style callback function.
        /// </summary>
        /// <param name="CBtype">Must be set to valid callbackType constant with available camera descriptor as first argument: 
        ///                        0       ... = registered for ALL sensor streams
        ///                        sensorId... = register for only one mentioned camera.
        /// </param>
        /// <param name="command">The input command on which next, the callback function shall be registered. 
        ///                       Must be one constant out of: 
        ///                       CMD_START_GET_PROFILE, CMD_STOP_GET_PROFILE, 
        ///                       CMD_GET_STALLED_PARTIAL_PROFILES_INPUT_FIFO, CMD_GET_STALLED_PARTIAL_PROFILES_OUTPUT_FIFO
        /// </param>
        /// <param name="userCB">Pointer to function which has to be registered, e.g. see the use in <see cref="DRAVANIA.startSensor(int)"/>.)</param>
        /// <returns></returns>
        public static SR_Result registerUserCB(int CBtype, int command, CBFunc userCB)
        {
            // The user callback is stored before the native registration so that a frame arriving
            // right after it already has a target. The native side only ever gets the pointer to
            // CB_Live, which calls whatever m_userCbf holds at that moment. Registering another
            // CBFunc therefore replaces the receiver for every command and sensor registered
            // earlier in this style.
            m_userCbf = userCB;
            IntPtr pF = Marshal.GetFunctionPointerForDelegate(CB_Live);
            return DRAVANIA_NativeFunctions.SR_API_RegisterUserCB(CBtype, command, pF);
        }

        /// <summary>
        /// Function to register the application's callback function, including the possibility to register for the extData - style callback function.
        /// </summary>
        /// <param name="CBtype">Must be set to valid callbackType constant with available camera descriptor as first argument: 
        ///                        0       ... = registered for ALL sensor streams
        ///                        sensorId... = register for only one mentioned camera.
        /// </param>
        /// <param name="command">The input command on which next, the callback function shall be registered. 
        ///                       Must be one constant out of: 
        ///                       CMD_START_GET_PROFILE, CMD_STOP_GET_PROFILE, 
        ///                       CMD_GET_STALLED_PARTIAL_PROFILES_INPUT_FIFO, CMD_GET_STALLED_PARTIAL_PROFILES_OUTPUT_FIFO,
        ///                       CMD_START_GET_PROFILE_EXT, CMD_STOP_GET_PROFILE_EXT
        /// </param>
        /// <param name="userCB">Pointer to function which has to be registered.</param>
        /// <returns></returns>
        public static SR_Result registerUserCB(int CBtype, int command, CBFuncExtData userCB)
        {
            // Same order and rule as the CBFunc overload: CB_extData forwards to whatever
            // m_userCbfextd1 holds when a frame arrives, so the last CBFuncExtData registered
            // receives all extended-data frames.
            m_userCbfextd1 = userCB;
            IntPtr pF = Marshal.GetFunctionPointerForDelegate(CB_extData);
            return DRAVANIA_NativeFunctions.SR_API_RegisterUserCB(CBtype, command, pF);
        }

        /// <summary>
        /// Function to register the application's callback function, including the possibility to register for the general - style callback function.
        /// </summary>
        /// <param name="CBtype">Must be set to valid callbackType constant with available camera descriptor as first argument: 
        ///                        0       ... = registered for ALL sensor streams
        ///                        sensorId... = register for only one mentioned camera.
        /// </param>
        /// <param name="command">The input command on which next, the callback function shall be registered. 
        ///                       Must be one constant out of: 
        ///                       CMD_G_START_GET_PROFILE, CMD_G_STOP_GET_PROFILE.
        /// </param>
        /// <param name="userCB">Pointer to function which has to be registered.</param>
        /// <returns></returns>
        public static SR_Result registerUserCB(int CBtype, int command, CBFuncDefaultMode userCB)
        {
            // Same order and rule again: CB_default forwards to the current m_userCbfdefault, so
            // the last CBFuncDefaultMode registered receives all default-mode frames.
            m_userCbfdefault = userCB;
            IntPtr pF = Marshal.GetFunctionPointerForDelegate(CB_default);
            return DRAVANIA_NativeFunctions.SR_API_RegisterUserCB(CBtype, command, pF);
        }

        #endregion

        #region initialisation
        private static StatusCB m_statusCbf;

        /// <summary>
        /// Initiates the communication environment and registers the function, which is called when status changes have occured.
        /// </summary>
        /// <param name="statuscb">Pointer to a functions that is called on changes in status.</param>
        /// <returns></returns>
        public static SR_Result init(StatusCB statuscb)
        {
            // Stored before SR_API_Init so that messages raised during initialisation already
            // reach the status callback.
            m_statusCbf = statuscb;
            return DRAVANIA_NativeFunctions.SR_API_Init(MSGHandler);
        }
        #endregion

        #region private methods

        /// <summary>
        /// Native status messages land here. Without a descriptor the sensor ID passed on is -1, as
        /// StatusCB documents. Without a text the message is an empty string, never null. The
        /// native side always gets 0 back.
        /// </summary>
        private static int MESSAGEHandler(IntPtr cdPtr, int msgType, int msgdata1, int msgdata2, IntPtr msg)
        {
            CAMDESC cd = new CAMDESC();
            cd.cam_index = -1;
            String comment;

            if (cdPtr != IntPtr.Zero)
            {
                cd = (CAMDESC)Marshal.PtrToStructure(cdPtr, typeof(CAMDESC));
            }

            comment = "";
            if (msg.ToInt64() != 0)
            {
                comment = Marshal.PtrToStringAnsi(msg);
            }

            m_statusCbf(cd.cam_index, msgType, msgdata1, msgdata2, comment);

            return 0;
        }

        private static int callBackLive(IntPtr cdPtr, int dattyp, int startX, int height, int width, IntPtr sensorData)
        {
            // A missing descriptor drops the frame, and the native side still gets 0.
            if (cdPtr.ToInt64() != 0)
            {
                CAMDESC cd = (CAMDESC)Marshal.PtrToStructure(cdPtr, typeof(CAMDESC));
                // Each live sample arrives as one byte and is widened to a short with a value from
                // 0 to 255. height * width must not exceed liveData.Length, which is 1204 * 9600 =
                // 11,558,400; otherwise Marshal.Copy throws ArgumentException.
                Marshal.Copy(sensorData, liveData, 0, height * width);
                // Only height * width entries are written, so entries of data beyond that keep the
                // values of earlier frames.
                for (int i = 0; i < height * width; i++)
                {
                    data[i] = liveData[i];
                }
                // data is the static buffer itself, passed by ref. Whatever the user callback
                // assigns to the parameter replaces the static field, and the next live frame is
                // written into that array. The same array is overwritten on every frame, so a user
                // callback that keeps the values must copy them.
                m_userCbf(cd.cam_index, dattyp, startX, height, width, ref data);
            }
            return 0;
        }

        private static int callBackProfileExt(IntPtr cdPtr, int dattyp, int startX, int height, int width, IntPtr sensorData, int extDataLen, IntPtr extData)
        {
            // Unlike the live path, fresh arrays are built on each call, so the user callback may
            // keep them. extendedData holds height * extDataLen shorts; for example, 4 lines with
            // 8 values each give 32.
            short[] profileData = new short[height * width];
            short[] extendedData = new short[height * extDataLen];
            if (cdPtr.ToInt64() != 0)
            {
                CAMDESC cd = (CAMDESC)Marshal.PtrToStructure(cdPtr, typeof(CAMDESC));
                Marshal.Copy(sensorData, profileData, 0, height * width);
                Marshal.Copy(extData, extendedData, 0, height * extDataLen);
                m_userCbfextd1(cd.cam_index, dattyp, startX, height, width, ref profileData, extDataLen, ref extendedData);
            }
            return 0;
        }

        private static int callBackDefault(IntPtr cdPtr, int dattyp, int startX, int height, int width, IntPtr profile, IntPtr intensity, IntPtr llt, int numExtData, IntPtr extData)
        {
            // Every component array gets height * width entries, and extendedData gets height *
            // numExtData ints. Components the data type does not fill stay zero.
            short[] profileData = new short[height * width];
            short[] intensityData = new short[height * width];
            short[] lltData = new short[height * width];
            int[] extendedData = new int[height * numExtData];
            if (cdPtr.ToInt64() != 0)
            {
                CAMDESC cd = (CAMDESC)Marshal.PtrToStructure(cdPtr, typeof(CAMDESC));
                // DATATYPE_PROFILE copies only the profile, DATATYPE_PROFILE_PLUS_INTENSITY copies
                // all three components, and any other type copies only the intensities.
                if (dattyp == Constants.DATATYPE_PROFILE)
                {
                    Marshal.Copy(profile, profileData, 0, height * width);
                }
                else if (dattyp == Constants.DATATYPE_PROFILE_PLUS_INTENSITY)
                {
                    Marshal.Copy(profile, profileData, 0, height * width);
                    Marshal.Copy(intensity, intensityData, 0, height * width);
                    Marshal.Copy(llt, lltData, 0, height * width);
                }
                else
                {
                    Marshal.Copy(intensity, intensityData, 0, height * width);
                }

                // The ext data pointer is read only when its count is positive.
                if (numExtData > 0)
                {
                    Marshal.Copy(extData, extendedData, 0, height * numExtData);
                }
                m_userCbfdefault(cd.cam_index, dattyp, startX, height, width, ref profileData, ref intensityData, ref lltData, numExtData, ref extendedData);
            }
            return 0;
        }

        #endregion

        #region public methods.

        #region connect and start

        /// <summary>
        /// Creates a connection to the sensor with given name, ip and port.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="ipAdr"></param>
        /// <param name="port"></param>
        /// <returns> ID of new created connection. Negative value means error occured</returns>
        public static int connectSensor(String name, String ipAdr, UInt16 port )
        {
            // At most five descriptor slots exist. With five entries and no IntPtr.Zero among
            // them, nothing can be added, and even a known sensor moving to a new address is
            // refused. A freed slot inside the list is reused instead.
            if (m_camDescPtrs != null && m_camDescPtrs.Count == 5 && !m_camDescPtrs.Contains(IntPtr.Zero))
            {
                return -1002;
            }

            int camSystemId = getSensorId( name,  ipAdr,  port );
            // getSensorId returns -1 for an unknown name, 100 + index for a known name at another
            // address or port, and the index itself for an exact match. Only the first two cases
            // need a new descriptor. The offset of 100 cannot clash with a real index because the
            // five-slot limit keeps indexes below 5.
            if (camSystemId == -1 || camSystemId > 99)
            {
                CAMDESC cd = new CAMDESC();
    

                tCamDesc cdPtr = Marshal.AllocHGlobal(Marshal.SizeOf(cd));
                cd.IPAdr      = ipAdr;
                cd.name = name;
                cd.cam_index = camSystemId > 99 ? camSystemId - 100 : m_camDescPtrs.IndexOf(IntPtr.Zero); // a known sensor keeps its index, a new one takes a free one
                // No free slot exists, so the new sensor is appended at the end of the list.
                if (cd.cam_index == -1)
                {
                    cd.cam_index = m_camDescPtrs.Count;
                }
                cd.portnum = port;

                // fDeleteOld is false because the block is fresh from AllocHGlobal. With true, the
                // marshaller would try to release the contents of uninitialised memory first.
                Marshal.StructureToPtr(cd, cdPtr, false);

                if (camSystemId > 99)
                {
                    // Disconnecting here frees the old slot and may shorten the list, which is why
                    // the slot is re-created below. If the new connection then fails, the old one
                    // is already closed and its slot stays free.
                    disconnectSensor(name); // the known sensor moves to the new address
                }
                // From here the native side holds cdPtr. On success the block belongs to
                // m_camDescPtrs and is released only by disconnectSensor.
                int res = DRAVANIA_NativeFunctions.SR_API_StartCameraConnectionManagement(cdPtr);

                if (res == 0)
                {
                    // Pads with free slots up to the index. The index can equal Count for an
                    // appended sensor, or lie beyond Count after disconnectSensor trimmed the
                    // list.
                    while (m_camDescPtrs.Count <= cd.cam_index)
                        m_camDescPtrs.Add(IntPtr.Zero);
                    m_camDescPtrs[cd.cam_index] = cdPtr;
                    // The returned index is the sensor ID for every other call, because
                    // getCamdescFromId looks it up as a list position.
                    return cd.cam_index; 
                }
                else if (res < 0)
                {
                    // The descriptor was never stored, so it is freed here. Negative native codes
                    // pass through, and positive ones become -5 below.
                    Marshal.FreeHGlobal(cdPtr);
                    return res;
                }
                else
                {
                    Marshal.FreeHGlobal(cdPtr);
                    return -5;
                }

            }
            else
            {
                // sensor with that name and IP existing. // The system ID is sent back. 
                return camSystemId;
            }

        }

        /// <summary>
        /// Disconnectes the sensor with given name from the system.
        /// </summary>
        /// <param name="sensorName"></param>
        /// <returns></returns>
        public static SR_Result disconnectSensor(String sensorName)
        {
            if (m_camDescPtrs != null)
            {
                CAMDESC hCamDescription = new CAMDESC();
                foreach (IntPtr camDescPtr in m_camDescPtrs.Where(p => p != IntPtr.Zero))
                {
                    hCamDescription = (CAMDESC)Marshal.PtrToStructure(camDescPtr, typeof(CAMDESC));
                    if (hCamDescription.name == sensorName )
                    {
                        // The descriptor is freed only after the native stop returned 0, because
                        // until then the native side still holds camDescPtr. On any other result
                        // the slot and its memory stay as they were.
                        SR_Result res = DRAVANIA_NativeFunctions.SR_API_StopCameraConnectionManagement(camDescPtr);
                        if (res == 0)
                        {
                            int ident = hCamDescription.cam_index;
                            m_camDescPtrs[ident] = IntPtr.Zero; // the other sensors keep their index, which is their ID
                            Marshal.FreeHGlobal(camDescPtr);
                            // Trailing free slots are dropped so that Count is always the highest
                            // used index plus one. Example: [p0, 0, p2] with index 2 disconnected
                            // becomes [p0, 0, 0] and then [p0], and the next new sensor is
                            // appended at index 1.
                            while (m_camDescPtrs.Count > 0 && m_camDescPtrs[m_camDescPtrs.Count - 1] == IntPtr.Zero)
                            {
                                m_camDescPtrs.RemoveAt(m_camDescPtrs.Count - 1);
                            }
                            // Returning right after the list was changed is required. The foreach
                            // enumerates m_camDescPtrs through Where, and writing
                            // m_camDescPtrs[ident] invalidates that enumerator, so moving on would
                            // throw InvalidOperationException.
                            return ident;
                        }
                        else if (res < 0)
                        {
                            return res;
                        }
                        else
                        {
                            return -5;
                        }
                    }
                }

                // An unknown name returns -5, the same code as a positive native result. -1 is
                // returned only when there is no list.
                return -5;
            }

            return -1;
        }

        /// <summary>
        /// Starts the sensor identified by its ID. 
        /// </summary>
        /// <param name="sensorId"></param>
        /// <returns></returns>
        public static SR_Result startSensor(int sensorId)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            return DRAVANIA_NativeFunctions.SR_API_StartCam(cdPtr);
        }

        /// <summary>
        /// Stops the sensor identified by its ID.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <returns></returns>
        public static SR_Result stopSensor(int sensorId)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            return DRAVANIA_NativeFunctions.SR_API_StopCam(cdPtr);
        }

        /// <summary>
        /// Gets the sensor ID to be used for initiating calls based on sensor name and IP adress and port.
        /// </summary>
        /// <param name="sensorName"></param>
        /// <param name="ipAdr"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        private static int getSensorId(String sensorName, String ipAdr, UInt16 port)
        {
            // -1 means no descriptor carries this name. Only the first descriptor with the name
            // decides, whether or not its address and port match.
            int ident = -1;
            if (m_camDescPtrs != null)
            {
                CAMDESC hCamDescription = new CAMDESC();
                foreach (IntPtr camDescPtr in m_camDescPtrs.Where(p => p != IntPtr.Zero))
                {
                    hCamDescription = (CAMDESC)Marshal.PtrToStructure(camDescPtr, typeof(CAMDESC));
                    if (hCamDescription.name == sensorName )
                    {
                        // The same name at another address or port is reported as 100 + index, so
                        // connectSensor moves that sensor instead of adding a second one.
                        if (hCamDescription.IPAdr == ipAdr && hCamDescription.portnum == port)
                        {
                            // sensor with same Name already exists.
                            {
                                ident = hCamDescription.cam_index;
                                break;
                            }
                        }
                        else
                        {
                            ident = 100 + hCamDescription.cam_index ; // cam_index is only used to distinguish different IP/Ports with same name each other. 
                            break;

                        }
                    }
                }
            }
            return ident;
        }

        /// <summary>
        /// Function to get camera key that was gained from registering due to system ID.
        /// </summary>
        /// <param name="id"></param>
        /// <returns>Camera descriptor.</returns>
        private static IntPtr getCamdescFromId(int id)
        {
            if (m_camDescPtrs != null)
            {
                // An ID outside the list or on a freed slot yields IntPtr.Zero, which every caller
                // turns into -1.
                if (id > -1 && id < m_camDescPtrs.Count)
                {
                    return m_camDescPtrs[id];
                }
                else 
                {
                    return IntPtr.Zero;
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Frees the native buffers of a call.
        /// </summary>
        /// <param name="buffers"></param>
        private static void freeBuffers(params IntPtr[] buffers)
        {
            // FreeHGlobal ignores IntPtr.Zero. Each non-zero pointer must come from AllocHGlobal
            // or StringToHGlobalAnsi and must not be freed twice.
            foreach (IntPtr buffer in buffers)
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        #endregion

        #region parameters
        #region set
        /// <summary>
        /// Reads all of the parameters from a file into the camera descriptor. This function does not add any reset delays! 
        /// You have to eventually perform a reset by calling the function <see cref="sendParsToCam(int)"/>.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static SR_Result readCamParsFromFile(string filename)
        {
            return DRAVANIA_NativeFunctions.SR_API_ReadCamParsFromFile(filename);
        }

        /// <summary>
        /// Sends the parameters stored in camera descriptor to sensor and automatically restarts FPGA. The camera has 3 seconds for restart for parameters being
        /// valid otherwise the connection will be reestablished. You can shorten that time but have to be sure of it if necessary. 
        /// See SR_API_ChangeWatchdogRestartTime!
        /// </summary>
        /// <param name="sensorId"></param>
        /// <returns></returns>
        public static SR_Result sendParsToCam (int sensorId)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            return (DRAVANIA_NativeFunctions.SR_API_SendParsToCam(cdPtr));
        }
        /// <summary>
        /// Updates the sensor given by camera descriptor with firmware/software to selected version. After update was successfully performed, the regarding sensor 
        /// has restarted and you can proceed again from scratch.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static SR_Result updateCam(int sensorId, IntPtr filename)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            return DRAVANIA_NativeFunctions.SR_API_Update_Cam(cdPtr, filename);
        }


        /// <summary>
        /// If necessary tries to change Ipadress of the sensor. This change will be permanent over power cycles.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <param name="newipadr"></param>
        /// <param name="newport"></param>
        /// <returns></returns>
        public static SR_Result changeIp(int sensorId, IntPtr newipadr, UInt16 newport)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            return (DRAVANIA_NativeFunctions.SR_API_ChangeIp(cdPtr, newipadr, newport));
        }

        #endregion

        #region get
        /// <summary>
        /// Gets the MAC address that is permanently fixed to the sensor. Cannot be changed anywhere. !!! May slow down connecting if called directly after connect()
        /// </summary>
        /// <param name="sensorId"></param>
        /// <param name="macAdr"></param>
        /// <returns></returns>
        public static SR_Result getMACAdr(int sensorId, ref string macAdr)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            IntPtr pointerToMACAdr = Marshal.AllocHGlobal(Constants.MACSIZE);

            int result = DRAVANIA_NativeFunctions.SR_API_GetMACAdr(cdPtr, pointerToMACAdr);

            byte[] bytes = new byte[Constants.MACSIZE];
            Marshal.Copy(pointerToMACAdr, bytes, 0, Constants.MACSIZE);

            // BitConverter.ToString gives two hex digits per byte, joined by hyphens; for example,
            // bytes 0x0A and 0xFF become "0A-FF".
            macAdr = System.BitConverter.ToString(bytes);
            Marshal.FreeHGlobal(pointerToMACAdr);

            return result;
        }

        /// <summary>
        /// Gets the serial number that is permanently fixed to the sensor. Cannot be changed anywhere.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <param name="serial"></param>
        /// <returns></returns>
        public static SR_Result getSerial(int sensorId, ref string serial)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            IntPtr pointerToSerial = Marshal.AllocHGlobal(Constants.SERIALSIZE);

            int result = DRAVANIA_NativeFunctions.SR_API_GetSerial(cdPtr, pointerToSerial);

            byte[] bytes = new byte[Constants.SERIALSIZE];
            Marshal.Copy(pointerToSerial, bytes, 0, Constants.SERIALSIZE);

            // The first five bytes become decimal numbers joined by hyphens; for example, 1, 20,
            // 3, 4, 5 give "1-20-3-4-5". Constants.SERIALSIZE must be at least 5, or the indexing
            // throws.
            serial = bytes[0].ToString() + "-" + bytes[1].ToString() + "-" + bytes[2].ToString() + "-" + bytes[3].ToString() + "-" + bytes[4].ToString();
            Marshal.FreeHGlobal(pointerToSerial);

            return result;
        }

        /// <summary>
        /// Gets the software version of the sensor.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <param name="swVersion"></param>
        /// <returns></returns>
        public static SR_Result getSwVersion(int sensorId, ref string swVersion)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            // Both buffers are needed because SR_API_GetCamVersions fills the software and
            // hardware versions in one call, though only one is read here. PtrToStringAnsi reads
            // up to the first zero byte.
            IntPtr pSwVersion = Marshal.AllocHGlobal(Constants.CAMVERSIONSIZE);
            IntPtr pHwVersion = Marshal.AllocHGlobal(Constants.CAMVERSIONSIZE);

            int result = DRAVANIA_NativeFunctions.SR_API_GetCamVersions(cdPtr, pSwVersion, pHwVersion);

            swVersion = Marshal.PtrToStringAnsi(pSwVersion);
            freeBuffers(pSwVersion, pHwVersion);

            return result;
        }

        /// <summary>
        /// Gets the hardware version of the sensor.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <param name="hwVersion"></param>
        /// <returns></returns>
        public static SR_Result getHwVersion(int sensorId, ref string hwVersion)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            // As in getSwVersion, both buffers are filled by the single call, and only the
            // hardware version is read.
            IntPtr pSwVersion = Marshal.AllocHGlobal(Constants.CAMVERSIONSIZE);
            IntPtr pHwVersion = Marshal.AllocHGlobal(Constants.CAMVERSIONSIZE);

            int result = DRAVANIA_NativeFunctions.SR_API_GetCamVersions(cdPtr, pSwVersion, pHwVersion);

            hwVersion = Marshal.PtrToStringAnsi(pHwVersion);
            freeBuffers(pSwVersion, pHwVersion);

            return result;
        }

        /// <summary>
        /// Gets Sensor Type to distinguish device.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <param name="partNumber"></param>
        /// <returns></returns>
        public static SR_Result getSensorType(int sensorId, ref string partNumber)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            IntPtr pSensorType = Marshal.AllocHGlobal(Constants.CAMVERSIONSIZE);
            int result = DRAVANIA_NativeFunctions.SR_API_GetSensorType(cdPtr, pSensorType);

            partNumber = Marshal.PtrToStringAnsi(pSensorType);
            Marshal.FreeHGlobal(pSensorType);

            return result;
        }

        /// <summary>
        /// Gets the overall maximum available image height. 
        /// </summary>
        /// <param name="sensorId"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static SR_Result getSensorSize(int sensorId, ref int width, ref int height)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            // Each Int32 output gets its own 4-byte block. width and height keep the caller's
            // values when the result is not 0.
            IntPtr pWidth = Marshal.AllocHGlobal(4);
            IntPtr pHeight = Marshal.AllocHGlobal(4);
            int result = DRAVANIA_NativeFunctions.SR_API_GetSensorSize(cdPtr, pWidth, pHeight);
            if (result == 0)
            {
                width = Marshal.ReadInt32(pWidth);
                height = Marshal.ReadInt32(pHeight);
            }
            freeBuffers(pWidth, pHeight);
            return result;

        }

        /// <summary>
        /// Gets the current x position of the center of the current region of interest on the sensor.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <param name="centerX"></param>
        /// <param name="centerY"></param>
        /// <returns></returns>
        public static SR_Result getSensorCenterPosition(int sensorId, ref int centerX, ref int centerY)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            IntPtr pCenterX = Marshal.AllocHGlobal(4);
            IntPtr pCenterY = Marshal.AllocHGlobal(4);
            int result = DRAVANIA_NativeFunctions.SR_API_GetSensorCenterPosition(cdPtr, pCenterX, pCenterY);
            if (result == 0)
            {
                centerX = Marshal.ReadInt32(pCenterX);
                centerY = Marshal.ReadInt32(pCenterY);
            }
            freeBuffers(pCenterX, pCenterY);
            return result;
        }

        /// <summary>
        /// Sets Modulation Parameters of the Laser.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <param name="pulse_mode"></param>
        /// <param name="external_mode"></param>
        /// <param name="enable"></param>
        /// <param name="power"></param>
        /// <returns></returns>
        public static SR_Result setLaser( int sensorId, int pulse_mode, int external_mode, int enable, int power)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            return DRAVANIA_NativeFunctions.SR_API_SetLaser(cdPtr, pulse_mode, external_mode, enable, power);
        }

        /// <summary>
        /// Sets output channel to assigned value.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <param name="channel"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public static SR_Result setOutput( int sensorId, int channel, int val)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            return DRAVANIA_NativeFunctions.SR_API_SetOutput(cdPtr, channel, val);
        }

        /// <summary>
        /// Gets the state of the assigned input channel.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <param name="channel"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public static SR_Result getInput(int sensorId, int channel, ref int val)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            IntPtr pointerTOval = Marshal.AllocHGlobal(4);
            int result = DRAVANIA_NativeFunctions.SR_API_GetInput(cdPtr, channel, pointerTOval);
            // val keeps the caller's value when the result is not 0.
            if (result == 0)
            {
                val = Marshal.ReadInt32(pointerTOval);
            }
            Marshal.FreeHGlobal(pointerTOval);
            return result;

        }

        /// <summary>
        /// Sets modulation exposition times expo_small/expo_large of the imager in Single/dual exposure mode depending on enableDoubleExpo.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <param name="enableDoubleExpo"></param>
        /// <param name="expo_small"></param>
        /// <param name="expo_large"></param>
        /// <returns></returns>
        public static SR_Result setExposure(int sensorId, int enableDoubleExpo, int expo_small, int expo_large)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            return DRAVANIA_NativeFunctions.SR_API_SetExposure(cdPtr, 0, enableDoubleExpo, expo_small, expo_large);
        }

        /// <summary>
        /// Sets Trigger mode including information from where to get triggers, on what edge and the amount of laser pulses per trigger.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <param name="mode"></param>
        /// <param name="source"></param>
        /// <param name="edge"></param>
        /// <param name="outputselect"></param>
        /// <param name="trigfrq"></param>
        /// <param name="trigcnt"></param>
        /// <param name="trigoffset"></param>
        /// <returns></returns>
        public static SR_Result setTrigger(int sensorId, int mode, int source, int edge, int outputselect, int trigfrq, int trigcnt, int trigoffset)
        {

            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            return DRAVANIA_NativeFunctions.SR_API_SetTrigger(cdPtr, 0, mode, source, edge, outputselect, trigfrq, trigcnt, trigoffset);

        }


        /// <summary>
        /// Sets imager parameters including the position of the readout area on the imager chip, the width and height of the area read
        /// and analog gain enable and amplification of the signals.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <param name="startx"></param>
        /// <param name="starty"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="gainEnable"></param>
        /// <param name="gain"></param>
        /// <returns></returns>
        public static SR_Result setImager(int sensorId, int startx, int starty, int width, int height, int gainEnable, int gain)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            return DRAVANIA_NativeFunctions.SR_API_SetImager(cdPtr, 0, startx, starty, width, height, gainEnable, gain);

        }

        /// <summary>
        /// Not working.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <param name="active"></param>
        /// <param name="condition"></param>
        /// <returns></returns>
        private static SR_Result setReadInput(int sensorId, ref int active, ref int condition)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            IntPtr pointerToActive = Marshal.AllocHGlobal(4);
            IntPtr pointerToCondition = Marshal.AllocHGlobal(4);

            Marshal.WriteInt32(pointerToActive, active);
            Marshal.WriteInt32(pointerToCondition, condition);

            int result = DRAVANIA_NativeFunctions.SR_API_SetReadInput(cdPtr, 0, pointerToActive, pointerToCondition);
            freeBuffers(pointerToActive, pointerToCondition);
            return result;
        }
        #endregion


        #region get

        /// <summary>
        /// Gets the actual position of the readout area on the imager chip, the width and height of the area read and analog gain enable and amplification of the signals.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <param name="startx"></param>
        /// <param name="starty"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="gainEnable"></param>
        /// <param name="gain"></param>
        /// <returns></returns>
        public static SR_Result getImager(int sensorId, ref int startx, ref int starty, ref int width, ref int height, ref int gainEnable, ref int gain)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            // Each output gets its own 4-byte block, and all are freed together below. The ref
            // outputs change only when the call returns 0.
            IntPtr pointerToStartx = Marshal.AllocHGlobal(4);
            IntPtr pointerToStarty = Marshal.AllocHGlobal(4);
            IntPtr pointerToWidth = Marshal.AllocHGlobal(4);
            IntPtr pointerToHeight = Marshal.AllocHGlobal(4);
            IntPtr pointerToGainenable = Marshal.AllocHGlobal(4);
            IntPtr pointerToGain = Marshal.AllocHGlobal(4);
            int result = DRAVANIA_NativeFunctions.SR_API_GetImager(cdPtr, 0, pointerToStartx, pointerToStarty, pointerToWidth, pointerToHeight, pointerToGainenable, pointerToGain);
            if (result == 0)
            {
                startx    = Marshal.ReadInt32(pointerToStartx);
                starty    = Marshal.ReadInt32(pointerToStarty);
                width     = Marshal.ReadInt32(pointerToWidth);
                height    = Marshal.ReadInt32(pointerToHeight);
                gainEnable = Marshal.ReadInt32(pointerToGainenable);
                gain      = Marshal.ReadInt32(pointerToGain);
            }
            freeBuffers(pointerToStartx, pointerToStarty, pointerToWidth, pointerToHeight, pointerToGainenable, pointerToGain);
            return result;
        }

        /// <summary>
        /// Gets Exposure-Times and the double exposure state. In single exposure mode expo_small shall be used.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <param name="enableDoubleExpo"></param>
        /// <param name="expo_small"></param>
        /// <param name="expo_large"></param>
        /// <returns></returns>
        public static SR_Result getExposure(int sensorId, ref int enableDoubleExpo, ref int expo_small, ref int expo_large)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            IntPtr pointerToExpSmall = Marshal.AllocHGlobal(4);
            IntPtr pointerToExpLarge = Marshal.AllocHGlobal(4);
            IntPtr pointerToEnableDoubleExpo = Marshal.AllocHGlobal(4);
            // The native argument order is enable, small, large, which differs from the allocation
            // order above; the reads below match by name.
            int result = DRAVANIA_NativeFunctions.SR_API_GetExposure(cdPtr, 0, pointerToEnableDoubleExpo, pointerToExpSmall, pointerToExpLarge);
            if (result == 0)
            {
                expo_small = Marshal.ReadInt32(pointerToExpSmall);
                expo_large = Marshal.ReadInt32(pointerToExpLarge);
                enableDoubleExpo = Marshal.ReadInt32(pointerToEnableDoubleExpo);
            }
            freeBuffers(pointerToExpSmall, pointerToExpLarge, pointerToEnableDoubleExpo);
            return result;

        }


        /// <summary>
        /// Gets modulation trigger-mode parameter from with information from where to get triggers, on what edge and the amount of laser pulses per trigger.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <param name="mode"></param>
        /// <param name="source"></param>
        /// <param name="edge"></param>
        /// <param name="outputselect"></param>
        /// <param name="trigfrq"></param>
        /// <param name="trigcnt"></param>
        /// <param name="trigoffset"></param>
        /// <returns></returns>
        public static SR_Result getTrigger(int sensorId, ref int mode, ref int source, ref int edge, ref int outputselect, ref int trigfrq, ref int trigcnt, ref int trigoffset)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            // Each output gets its own 4-byte block, and all seven are freed together. The ref
            // outputs keep the caller's values unless the call returns 0.
            IntPtr pointerTomode = Marshal.AllocHGlobal(4);
            IntPtr pointerTosource = Marshal.AllocHGlobal(4);
            IntPtr pointerToedge = Marshal.AllocHGlobal(4);
            IntPtr pointerTooutputselect = Marshal.AllocHGlobal(4);
            IntPtr pointerTotrigfrq = Marshal.AllocHGlobal(4);
            IntPtr pointerTotrigcnt = Marshal.AllocHGlobal(4);
            IntPtr pointerTotrigoffset = Marshal.AllocHGlobal(4);
            int result = DRAVANIA_NativeFunctions.SR_API_GetTrigger(cdPtr, 0, pointerTomode, pointerTosource, pointerToedge, pointerTooutputselect, pointerTotrigfrq, pointerTotrigcnt, pointerTotrigoffset);
            if (result == 0)
            {
                mode = Marshal.ReadInt32(pointerTomode);
                source = Marshal.ReadInt32(pointerTosource);
                edge = Marshal.ReadInt32(pointerToedge);
                outputselect = Marshal.ReadInt32(pointerTooutputselect);
                trigfrq = Marshal.ReadInt32(pointerTotrigfrq);
                trigcnt = Marshal.ReadInt32(pointerTotrigcnt);
                trigoffset = Marshal.ReadInt32(pointerTotrigoffset);
            }
            freeBuffers(pointerTomode, pointerTosource, pointerToedge, pointerTooutputselect, pointerTotrigfrq, pointerTotrigcnt, pointerTotrigoffset);
            return result;

        }

        /// <summary>
        /// Not functional.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <param name="active"></param>
        /// <param name="condition"></param>
        /// <returns></returns>
        private static SR_Result getReadInput(int sensorId, IntPtr active, IntPtr condition)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            return DRAVANIA_NativeFunctions.SR_API_GetReadInput(cdPtr, 0, active, condition);
        }
        #endregion
        #endregion


        #region processing profile data

        /// <summary>
        /// Divides received data into profile, intensity and laser sectioning data depending on the data type.
        /// </summary>
        /// <param name="dattyp">Type of the data: 1 = profile, 2 = intensities, 3 = profile with intensities and laser sectioning data.</param>
        /// <param name="height">The height of the data matrix.</param>
        /// <param name="width">The width of the data matrix; halved for data type 3.</param>
        /// <param name="data">The received data.</param>
        /// <param name="profData">The profile data.</param>
        /// <param name="intensData">The 10-Bit intensity data.</param>
        /// <param name="lltData">The laser sectioning data.</param>
        /// <returns></returns>
        public static SR_Result getProfileComponents(int dattyp, ref int height, ref int width, ref short[] data, ref short[] profData, ref short[] intensData, ref short[] lltData)
        {
            // A zero width returns -1017. A zero height and a data type outside
            // DATATYPE_PROFILE..DATATYPE_PROFILE_PLUS_INTENSITY both return -1018. No array is
            // touched in these cases.
            if (width == 0)
            {
                return -1017;
            }
            if (height == 0)
            {
                return -1018;
            }
            if (dattyp < Constants.DATATYPE_PROFILE || dattyp > Constants.DATATYPE_PROFILE_PLUS_INTENSITY)
            {
                return -1018;
            }

            if (dattyp == Constants.DATATYPE_PROFILE)
            {
                // The target array must hold at least width * height entries.
                for (int i = 0; i < width * height; i++)
                {
                    profData[i] = data[i];
                }
            }
            else if (dattyp == Constants.DATATYPE_INTENSITY)
            {
                for (int i = 0; i < width * height; i++)
                {
                    intensData[i] = data[i];
                }
            }
            else
            {
                // In the combined type, samples come in pairs: the profile value first, then one
                // packed word with the intensity in the low 10 bits and the laser sectioning data
                // above. width * height must be even, and each output array needs half that many
                // entries.
                int j = 0;
                for (int i = 0; i < width * height; i += 2)
                {
                    profData[j] = data[i];
                    // Masking with 1023 keeps the low 10 bits, and the shift moves the rest down,
                    // keeping the sign. Example: packed 0x1805 (6149) gives intensity 5 and laser
                    // sectioning value 6.
                    intensData[j] = (short)(data[i + 1] & 1023);
                    lltData[j] = (short)(data[i + 1] >> 10);
                    j++;
                }
                // width is a ref parameter, so the caller sees the per-component width afterwards;
                // for example, 2408 becomes 1204. height stays as it was.
                width = width / 2;
            }
            return 0;
        }

        /// <summary>
        /// Creates world data in millimeters for one received profile.
        /// </summary>
        /// <param name="sensorId">id of sensor that should be controlled</param>
        /// <param name="startX">x-offset position of the in matrix containing partial profile</param>
        /// <param name="width">with of the partial profile; sensor resolution</param>
        /// <param name="profil">The profile; you can use getProfileComponents to divide a 32-bit packet in 16-bit profile, 16-bit intensity and 16-bit laser sectioning data.</param>
        /// <param name="world">X and Z pointer of world data in Millimeters of the profile.</param>
        /// <returns></returns>
        public static SR_Result createWorldData(int sensorId, int startX, int width, IntPtr profil, ref SR_3DPOINT[] world)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            SR_3DPOINT point = new SR_3DPOINT();
            // SR_3DPOINT is three floats, or 12 bytes, so width 1204 needs 14,448 bytes. world
            // must have at least width elements.
            IntPtr pointerToWorld = Marshal.AllocHGlobal(width * Marshal.SizeOf(point));
            // Only the first point is zeroed. The rest holds whatever the allocation contained
            // until the native call writes it.
            Marshal.StructureToPtr(point, pointerToWorld, false);
            int result = DRAVANIA_NativeFunctions.SR_API_CreateWorldData(cdPtr, startX, width, profil, pointerToWorld);
            // world is left unchanged unless the native call returns 0.
            if (result == 0)
            {

                for (int i = 0; i < width; i++)
                {
                    // Element i starts i * 12 bytes into the block.
                    world[i] = (SR_3DPOINT)Marshal.PtrToStructure(pointerToWorld + (i * Marshal.SizeOf(point)), typeof(SR_3DPOINT));
                }
            }
            Marshal.FreeHGlobal(pointerToWorld);
            return result;

        }

        /// <summary>
        /// Remaps world data into a Matrix using OffsetZ and ScaleZ while calculating the positison in the matrix.
        /// </summary>
        /// <param name="world">The X and Z pointer of world data in Millimeters as returned by SR_API_CreateWorldData.</param>
        /// <param name="intens">The 16-Bit intensity profile.</param>
        /// <param name="len">The profile length in samples.</param>
        /// <param name="range_start">The Minimum measurement range in Millimeters.</param>
        /// <param name="range_end">The Maximum measurement range in Millimeters.</param>
        /// <param name="iS">The 10-Bit intensity profile which was remapped.</param>
        /// <param name="zS">The 14Bit laser sectioning profile which was remapped.</param>
        /// <param name="offsetZ">Offset of the height axis (Z).</param>
        /// <param name="scaleZ">Scaling of the height axis (Z).</param>
        /// <returns></returns>
        public static SR_Result remapWorldToMatrix(ref SR_3DPOINT[] world, ref Int16[] intens, int len, float range_start, float range_end, ref Int16[] iS, ref Int16[] zS, float offsetZ, float scaleZ)
        {
            SR_3DPOINT point = new SR_3DPOINT();
            // intens is Int16, so len samples take len * 2 bytes. intens, world, iS and zS all
            // need at least len elements.
            IntPtr pointerTointens = Marshal.AllocHGlobal(len * 2);
            Marshal.Copy(intens, 0, pointerTointens, len);
            IntPtr pointerToworld = Marshal.AllocHGlobal(len * Marshal.SizeOf(point));
            Marshal.StructureToPtr(world[0], pointerToworld, false);
            // world is copied one element at a time because StructureToPtr marshals a single
            // struct, not an array.
            for (int i = 0; i < len; i++)
            {
                Marshal.StructureToPtr(world[i], pointerToworld + (i * Marshal.SizeOf(typeof(SR_3DPOINT))), false);
            }
            IntPtr pointerToiS = Marshal.AllocHGlobal(len * 2);
            IntPtr pointerTozS = Marshal.AllocHGlobal(len * 2);
            int result = DRAVANIA_NativeFunctions.SR_API_RemapWorldToMatrix(pointerToworld, pointerTointens, len, range_start, range_end, pointerToiS, pointerTozS, offsetZ, scaleZ);
            // iS and zS are written only when the native call returns 0.
            if (result == 0)
            {

                for (int i = 0; i < len; i++)
                {
                    Marshal.Copy(pointerTozS, zS, 0, len);
                    Marshal.Copy(pointerToiS, iS, 0, len);

                }
            }
            freeBuffers(pointerTointens, pointerToworld, pointerToiS, pointerTozS);
            return result;
        }

        /// <summary>
        /// Transforms a single 3D world data Point to its coresponding point in the Output matrix.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <param name="point"></param>
        /// <param name="imgX"></param>
        /// <param name="imgY"></param>
        /// <returns></returns>
        public static SR_Result WorldToImage(int sensorId, ref SR_3DPOINT point, ref int imgX, ref int imgY)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            // point is passed by ref but only read; the native call works on a copy in unmanaged
            // memory.
            IntPtr pointerToPoint = Marshal.AllocHGlobal(Marshal.SizeOf(point));
            Marshal.StructureToPtr(point, pointerToPoint, false);
            IntPtr imgPointerX = Marshal.AllocHGlobal(4);
            IntPtr imgPointerY = Marshal.AllocHGlobal(4);
            int result = DRAVANIA_NativeFunctions.SR_API_WorldToImage(cdPtr, pointerToPoint, imgPointerX, imgPointerY);
            imgX = Marshal.ReadInt32(imgPointerX);
            imgY = Marshal.ReadInt32(imgPointerY);
            freeBuffers(pointerToPoint, imgPointerX, imgPointerY);

            return result;
        }
        #endregion

        #region import/export functions

        /// <summary>
        /// Reads LUT information from file assigned as argument.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <param name="DateiPfad"></param>
        /// <param name="infoLut"></param>
        /// <returns></returns>
        public static SR_Result readLutInfoFile(int sensorId, IntPtr DateiPfad, IntPtr infoLut)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            return DRAVANIA_NativeFunctions.SR_API_ReadLutInfoFile(cdPtr, DateiPfad, infoLut);
        }


        /// <summary>
        /// Loads LUT values from file to sensor and saves file information to sensor memory, too.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <param name="DateiPfad"></param>
        /// <returns></returns>
        public static SR_Result loadLutFromFile(int sensorId, string DateiPfad)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            // The path goes to native code as a zero-terminated ANSI string. freeBuffers releases
            // it with FreeHGlobal, the matching release for StringToHGlobalAnsi.
            IntPtr pointerToDateiPfad = Marshal.StringToHGlobalAnsi(DateiPfad);
            // The native call gets a 1024-byte buffer for the file information. Both buffers are
            // freed whatever the result.
            IntPtr pointerToInfo = Marshal.AllocHGlobal(1024);
            int result = DRAVANIA_NativeFunctions.SR_API_LoadLutFromFile(cdPtr, pointerToDateiPfad, pointerToInfo);
            freeBuffers(pointerToDateiPfad, pointerToInfo);
            return result;
        }

        /// <summary>
        /// Saves given raw LUT values including information string to assigned file.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <param name="DateiPfad"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        private static SR_Result saveLutToFile(int sensorId, IntPtr DateiPfad, IntPtr info)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            return DRAVANIA_NativeFunctions.SR_API_SaveLutToFile(cdPtr, DateiPfad, info);
        }


        #endregion


        #region misc
        /// <summary>
        /// Gets the version string of the native library.
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public static SR_Result getAPIVersion(ref String version)
        {
            IntPtr versionString = new IntPtr();
            // The native library allocates the string and keeps ownership, so only a managed copy
            // is made and the pointer is not freed. If the pointer stays zero, PtrToStringAnsi
            // gives null.
            SR_Result res = DRAVANIA_NativeFunctions.SR_API_GetAPIVersion(ref versionString);

            version = Marshal.PtrToStringAnsi(versionString);

            return res;
        }

        /// <summary>
        /// Fills the a pointer with a pointer to string describing the error that happened. String space is allocated by API.
        /// </summary>
        /// <param name="error_code"></param>
        /// <param name="error_string"></param>
        /// <returns></returns>
        public static SR_Result getErrorString(int error_code, ref String error_string)
        {
            IntPtr errString = new IntPtr();
            // As with the version string, the error text belongs to the native library and is
            // copied, not freed. A zero pointer gives null.
            SR_Result res = DRAVANIA_NativeFunctions.SR_API_GetErrorString(error_code, ref errString);

            error_string = Marshal.PtrToStringAnsi(errString);

            return res;
        }


        private static SR_Result getModule(int sensorId, int rowNum, IntPtr name, IntPtr methodName, IntPtr methodCode, IntPtr nextName, IntPtr inst, IntPtr numModule)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            return DRAVANIA_NativeFunctions.SR_API_GetModule(cdPtr, rowNum, name, methodName, methodCode, nextName, inst, numModule);
        }


        private static SR_Result setModule(int sensorId, int rowNum, IntPtr nextName)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            return DRAVANIA_NativeFunctions.SR_API_SetModule(cdPtr, rowNum, nextName);
        }

        /// <summary>
        /// Function to get the actual packet size and profiles per packet for normal profile measurements.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <param name="packetSize"></param>
        /// <param name="numOfProfiles"></param>
        /// <returns></returns>
        public static SR_Result GetParamProfile(int sensorId, ref int packetSize, ref int numOfProfiles)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            IntPtr pPacketsize = Marshal.AllocHGlobal(4);
            IntPtr pNumberOfProfiles = Marshal.AllocHGlobal(4);

            int result = DRAVANIA_NativeFunctions.SR_API_GetParamProfile(cdPtr, 0, pPacketsize, pNumberOfProfiles);
            packetSize = Marshal.ReadInt32(pPacketsize);
            numOfProfiles = Marshal.ReadInt32(pNumberOfProfiles);
            freeBuffers(pPacketsize, pNumberOfProfiles);

            return result;
        }

        /// <summary>
        /// Function to set the packet size and profiles per packet for normal profile measurements.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <param name="packetSize"></param>
        /// <param name="numOfProfiles"></param>
        /// <returns></returns>
        public static SR_Result SetParamProfile(int sensorId, int packetSize, int numOfProfiles)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }

            return DRAVANIA_NativeFunctions.SR_API_SetParamProfile(cdPtr, 0, packetSize, numOfProfiles);
        }

        /// <summary>
        /// Function to get connected sensor type to identify device using product name given by camera module.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <param name="productName"></param>
        /// <returns></returns>
        public static SR_Result getSensorName(int sensorId, ref String productName)
        {
            IntPtr cdPtr = getCamdescFromId(sensorId);
            if (cdPtr == IntPtr.Zero)
            {
                return -1;
            }
            IntPtr sensorName = Marshal.AllocHGlobal(Constants.CAMVERSIONSIZE);
            int result = DRAVANIA_NativeFunctions.SR_API_GetSensorName(cdPtr, sensorName);
            productName = Marshal.PtrToStringAnsi(sensorName);
            Marshal.FreeHGlobal(sensorName);
            return result;
        }
        #endregion
        #endregion



        #region access functions
        /// <summary>
        /// Gets the camera identifier to number which was used at initial connection via <see cref="connectSensor( string, string, ushort )"/>
        /// </summary>
        /// <param name="sensorId"></param>
        /// <returns></returns>
        public static int getCamIndex(int sensorId)
        {
            if (m_camDescPtrs != null)
            {
                CAMDESC hCamDescription = new CAMDESC();
                if (sensorId > -1 && sensorId < m_camDescPtrs.Count && m_camDescPtrs[sensorId] != IntPtr.Zero)
                {
                    hCamDescription = (CAMDESC)Marshal.PtrToStructure(m_camDescPtrs[sensorId],
                                                                      typeof(CAMDESC));
                    // connectSensor stores each descriptor at the slot named by its cam_index, so
                    // for any connected sensor this equals the sensorId passed in.
                    return hCamDescription.cam_index;
                }
                else
                    return -1002; //"Not existing sensor ID!"
            }
            return -1; //"No sensor connected and camera collection missing."
        }

        /// <summary>
        /// Gets sensor name of the regarding sensor ID.
        /// Name can be send by camera itself and identify its type of setup <para />
        /// For different numbers of sensors with same name additional postfix is added automatically!
        /// </summary>
        /// <param name="sensorId"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static SR_Result getName(int sensorId, ref String name)
        {
            // An empty list gives -1, and an ID outside the list or on a freed slot gives -1002.
            // The descriptor is copied from unmanaged memory on each call, so the value is a
            // snapshot taken at that moment. The getters below follow the same rule.
            if (m_camDescPtrs.Count > 0)
            {
                CAMDESC hCamDescription = new CAMDESC();
                if (sensorId > -1 && sensorId < m_camDescPtrs.Count && m_camDescPtrs[sensorId] != IntPtr.Zero)
                {
                    hCamDescription = (CAMDESC)Marshal.PtrToStructure(m_camDescPtrs[sensorId],
                                                                      typeof(CAMDESC));
                    if (hCamDescription.name != null)
                    {
                        name = hCamDescription.name;
                        return 0;
                    }
                    else
                        return -1; //"Sensor without name!"; 
                }
                else return -1002; //"Not existing sensor ID!"; 
            }
            else return -1;
        }

        /// <summary>
        /// Gets IP address for currently selected sensor.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <param name="ipAdr"></param>
        /// <returns></returns>
        public static SR_Result getIp(int sensorId, ref String ipAdr)
        {
            if (m_camDescPtrs.Count > 0)
            {
                CAMDESC hCamDescription = new CAMDESC();
                if (sensorId > -1 && sensorId < m_camDescPtrs.Count && m_camDescPtrs[sensorId] != IntPtr.Zero)
                {
                    hCamDescription = (CAMDESC)Marshal.PtrToStructure(m_camDescPtrs[sensorId],
                                                                      typeof(CAMDESC));
                    if (hCamDescription.IPAdr != null)
                    {
                        ipAdr = hCamDescription.IPAdr;
                        return 0;
                    }

                    else
                        return -1; //"Sensor without ipAdr!"; 
                }
                else
                    return -1002; //"Not existing sensor ID!"; 
            }
            else
                return -1;
        }

        /// <summary>
        /// Gets the port number of the currently selected sensor.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <returns></returns>
        public static int getPortNum(int sensorId)
        {
            if (m_camDescPtrs.Count > 0)
            {
                CAMDESC hCamDescription = new CAMDESC();
                if (sensorId > -1 && sensorId < m_camDescPtrs.Count && m_camDescPtrs[sensorId] != IntPtr.Zero)
                {
                    hCamDescription = (CAMDESC)Marshal.PtrToStructure(m_camDescPtrs[sensorId],
                                                                      typeof(CAMDESC));
                    return hCamDescription.portnum;

                }
                else
                    return -1002; //"Not existing sensor ID!"; 
            }
            else
                return -1;
        }

        /// <summary>
        /// Gets the overall connection state. 
        /// </summary>
        /// <param name="sensorId"></param>
        /// <returns></returns>
        public static SR_Result getConnectionState(int sensorId)
        {
            if (m_camDescPtrs.Count > 0)
            {
                CAMDESC hCamDescription = new CAMDESC();
                if (sensorId > -1 && sensorId < m_camDescPtrs.Count && m_camDescPtrs[sensorId] != IntPtr.Zero)
                {
                    hCamDescription = (CAMDESC)Marshal.PtrToStructure(m_camDescPtrs[sensorId],
                                                                      typeof(CAMDESC));
                    return hCamDescription.connectionstate;

                }
                else
                    return -1002; //"Not existing sensor ID!"; 
            }
            else
                return -1;
        }

        /// <summary>
        /// Gets the laser enable status.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <returns></returns>
        public static SR_Result getLaserEnableStatus(int sensorId)
        {
            if (m_camDescPtrs.Count > 0)
            {
                CAMDESC hCamDescription = new CAMDESC();
                if (sensorId > -1 && sensorId < m_camDescPtrs.Count && m_camDescPtrs[sensorId] != IntPtr.Zero)
                {
                    hCamDescription = (CAMDESC)Marshal.PtrToStructure(m_camDescPtrs[sensorId],
                                                                      typeof(CAMDESC));
                    return hCamDescription.laser_status;

                }
                else
                    return -1002; //"Not existing sensor ID!"; 
            }
            else
                return -1;
        }

        /// <summary>
        /// Gets the laser light status.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <returns></returns>
        public static SR_Result getLaserLightStatus(int sensorId)
        {
            if (m_camDescPtrs.Count > 0)
            {
                CAMDESC hCamDescription = new CAMDESC();
                if (sensorId > -1 && sensorId < m_camDescPtrs.Count && m_camDescPtrs[sensorId] != IntPtr.Zero)
                {
                    hCamDescription = (CAMDESC)Marshal.PtrToStructure(m_camDescPtrs[sensorId],
                                                                      typeof(CAMDESC));
                    return hCamDescription.laserlight;

                }
                else
                    return -1002; //"Not existing sensor ID!"; 
            }
            else
                return -1;
        }

        /// <summary>
        /// Gets the last fps.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <returns></returns>
        public static int getFps(int sensorId)
        {
            if (m_camDescPtrs.Count > 0)
            {
                CAMDESC hCamDescription = new CAMDESC();
                if (sensorId > -1 && sensorId < m_camDescPtrs.Count && m_camDescPtrs[sensorId] != IntPtr.Zero)
                {
                    hCamDescription = (CAMDESC)Marshal.PtrToStructure(m_camDescPtrs[sensorId],
                                                                      typeof(CAMDESC));
                    return hCamDescription.fps;

                }
                else
                    return -1002; //"Not existing sensor ID!"; 
            }
            else
                return -1;
        }

        /// <summary>
        /// Gets the last tps.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <returns></returns>
        public static SR_Result getTps(int sensorId)
        {
            if (m_camDescPtrs.Count > 0)
            {
                CAMDESC hCamDescription = new CAMDESC();
                if (sensorId > -1 && sensorId < m_camDescPtrs.Count && m_camDescPtrs[sensorId] != IntPtr.Zero)
                {
                    hCamDescription = (CAMDESC)Marshal.PtrToStructure(m_camDescPtrs[sensorId],
                                                                      typeof(CAMDESC));
                    return hCamDescription.tps;
                }
                else
                    return -1002; //"Not existing sensor ID!"; 
            }
            return -1;
        }

        /// <summary>
        /// Gets the temperature of the sensor.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <returns></returns>
        public static float getTemp(int sensorId)
        {
            if (m_camDescPtrs.Count > 0)
            {
                CAMDESC hCamDescription = new CAMDESC();
                if (sensorId > -1 && sensorId < m_camDescPtrs.Count && m_camDescPtrs[sensorId] != IntPtr.Zero)
                {
                    hCamDescription = (CAMDESC)Marshal.PtrToStructure(m_camDescPtrs[sensorId],
                                                                      typeof(CAMDESC));
                    // The error codes come back as the floats -1002 and -1, on the same return
                    // value as the temperature.
                    return hCamDescription.Temp;
                }
                else
                    return -1002f; //"Not existing sensor ID!"; 
            }
            return -1f;
        }


        /// <summary>
        /// Gets the current state of the sensor requested.
        /// </summary>
        /// <param name="sensorId"></param>
        /// <returns></returns>
        public static Int32 isRunning(int sensorId)
        {
            if (m_camDescPtrs.Count > 0)
            {
                CAMDESC hCamDescription = new CAMDESC();
                if (sensorId > -1 && sensorId < m_camDescPtrs.Count && m_camDescPtrs[sensorId] != IntPtr.Zero)
                {
                    hCamDescription = (CAMDESC)Marshal.PtrToStructure(m_camDescPtrs[sensorId],
                                                                      typeof(CAMDESC));
                    return hCamDescription.running;
                }
                else
                    return -1002; //"Not existing sensor ID!"; 
            }
            return -1;
        }

        #endregion
    }
}
