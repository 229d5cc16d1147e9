/*
 * Binds the managed program to the native sensor API through P/Invoke. Each static extern forwards
 * directly to an exported C function of the library named by DRAVANIA_Config.Dll_x64, using the
 * cdecl convention, and the four delegate types describe the C callbacks that the library can
 * call. Most functions take the camera descriptor as an opaque IntPtr cd and exchange results
 * through unmanaged pointers the caller supplies, so the managed side allocates, reads and frees
 * those buffers. Each import returns the native int unchanged; nothing here checks it, converts it
 * or keeps state between calls.
 */
using System;
using System.Runtime.InteropServices;

namespace JalteVan
{
    /// <summary>
    /// Contains only declarations: every member is a delegate type or a static extern. A missing
    /// library or entry point surfaces as DllNotFoundException or EntryPointNotFoundException at
    /// the first call that needs it.
    /// </summary>
    class DRAVANIA_NativeFunctions
    {
        //######################################################################################################
        //------------------------------------------------------------------------------------------------------
        // Definition of Fields
        //------------------------------------------------------------------------------------------------------
        //######################################################################################################

        //----------------------------------------------------------
        // callback function prototype
        //----------------------------------------------------------

        // callback function prototype
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 CBUserFunction(IntPtr cdPtr, Int32 dattyp, Int32 startX, Int32 height, Int32 width, IntPtr pdata);
        /// <summary>
        /// Callback that gets profile, intensity and llt as three separate unmanaged pointers, plus
        /// an extra block given by extData and extDataLen. The data must be copied out through
        /// Marshal before use, and the only sizes passed with it are height, width and extDataLen.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 CBUserFunctionDefault(IntPtr cdPtr, Int32 dattyp, Int32 startX, Int32 height, Int32 width, IntPtr profile, IntPtr intensity, IntPtr llt, Int32 extDataLen, IntPtr extData);
        /// <summary>
        /// Variant that delivers a single sensorData pointer instead of the split profile,
        /// intensity and llt buffers, with the same extDataLen and extData pair.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 CBUserFunctionExtData(IntPtr cdPtr, Int32 dattyp, Int32 startX, Int32 height, Int32 width, IntPtr sensorData, Int32 extDataLen, IntPtr extData);
        /// <summary>
        /// The parameters line up with the argument list text in
        /// DRAVANIA_Constants.STATUS_MSG_ARGLST, so cdPtr is that CAMDESC* and msg is a char* that
        /// can be read with Marshal.PtrToStringAnsi.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 Del_MESSAGEHandler(IntPtr cdPtr, Int32 msgType, Int32 msgdata1, Int32 msgdata2, IntPtr msg); //added t3.1.1


        //######################################################################################################
        //------------------------------------------------------------------------------------------------------
        // Prototoype Declaration of native Dll Functions
        //------------------------------------------------------------------------------------------------------
        //######################################################################################################

        //----------------------------------------------------
        // !API functions
        //----------------------------------------------------

        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_GetAPIVersion", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetAPIVersion(ref IntPtr apiver);

        /// <summary>
        /// Takes the handler as a delegate, so the marshaler builds the unmanaged function pointer
        /// itself. The managed delegate instance must stay referenced, for example in a field, for
        /// as long as the library may call it. The garbage collector does not see the native copy,
        /// and a collected delegate makes the next callback fail.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_Init", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_Init(Del_MESSAGEHandler userCB_StatusMessage);

        /// <summary>
        /// Takes no descriptor, so it acts on the library as a whole rather than on one camera.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_Exit", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_Exit();


        //
        // camera management
        //

        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_StartCameraConnectionManagement", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_StartCameraConnectionManagement(IntPtr cd);

        /// <summary>
        /// cd is an untyped pointer, so the marshaler passes it through unchanged and cannot check
        /// what it points to.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_StopCameraConnectionManagement", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_StopCameraConnectionManagement(IntPtr cd);

        /// <summary>
        /// Only the descriptor crosses the boundary, so the parameters to send must come from what
        /// cd or the library already holds.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_SendParsToCam", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_SendParsToCam(IntPtr cd);

        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_StartCam", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_StartCam(IntPtr cd);

        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_StopCam", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_StopCam(IntPtr cd);


        //
        // parameter handling functions
        // 

        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_ReadCamParsFromFile", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_ReadCamParsFromFile(string filename);

        /// <summary>
        /// ReadCamParsFromFile takes a string that the marshaler turns into a temporary
        /// null-terminated ANSI char*, the DllImport default. Here the file name is a raw pointer
        /// instead: the caller must build it, for example with Marshal.StringToHGlobalAnsi, and
        /// free it with Marshal.FreeHGlobal after the call returns.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_Update_Cam", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_Update_Cam(IntPtr cd, IntPtr filename);

        /// <summary>
        /// newport is a UInt16, so only 0 to 65535 can be passed. The new address goes by pointer,
        /// and this signature does not fix its layout.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_ChangeIp", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_ChangeIp(IntPtr cd, IntPtr newipadr, UInt16 newport);

        /// <summary>
        /// No buffer length reaches the native side, so the memory behind mac must be at least as
        /// large as what the library writes. A smaller AllocHGlobal block would be overrun.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_GetMACAdr", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetMACAdr(IntPtr cd, IntPtr mac); //replaces: u_int8_t* mac

        /// <summary>
        /// Follows the same no-length rule as GetMACAdr: serial is a char buffer that the caller
        /// allocates and then reads back, for example with Marshal.PtrToStringAnsi.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_GetSerial", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetSerial(IntPtr cd, IntPtr serial); //replaces: char* serial

        /// <summary>
        /// Two separate caller buffers receive the software and hardware versions, each allocated
        /// before the call and read after it.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_GetCamVersions", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetCamVersions(IntPtr cd, IntPtr version_sw, IntPtr version_hw);

        // ## t23 camera part number, t25 sensor type

        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_GetSensorType", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetSensorType(IntPtr cd, IntPtr partNumber);

        /// <summary>
        /// The setter also takes partNumber as a pointer, so the caller must fill unmanaged memory
        /// with the value before the call rather than passing it directly.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_SetSensorType", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_SetSensorType(IntPtr cd, IntPtr partNumber);

        /// <summary>
        /// width and height are output pointers. Each must point to writable memory for one value,
        /// which is read back after the call with Marshal.ReadInt32 or the reader matching the
        /// native type.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_GetSensorSize", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetSensorSize(IntPtr cd, IntPtr width, IntPtr height);

        /// <summary>
        /// Uses the same output-pointer pattern as GetSensorSize, for centerX and centerY.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_GetSensorCenterPosition", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetSensorCenterPosition(IntPtr cd, IntPtr centerX, IntPtr centerY);

        /// <summary>
        /// All four settings go by value and are not checked here. DRAVANIA_Constants declares
        /// LASER_* values for pulse, external mode and enable, including LASER_DONOTCHANGE (99).
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_SetLaser", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_SetLaser(IntPtr cd, int pulse_mode, int external_mode, int enable, int power);

        /// <summary>
        /// channel and val go by value and are not range-checked. DRAVANIA_Constants declares
        /// IO_HIGH (1) and IO_LOW (0) for I/O levels.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_SetOutput", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_SetOutput(IntPtr cd, int channel, int val);

        /// <summary>
        /// Mirror of SetOutput: the level is written through val, so val must point to memory the
        /// caller owns.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_GetInput", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetInput(IntPtr cd, int channel, IntPtr val);

        /// <summary>
        /// userCB is a raw function pointer, not a delegate, so the marshaler does not convert it.
        /// A delegate of one of the types above must first be turned into a pointer with
        /// Marshal.GetFunctionPointerForDelegate. That delegate must then stay referenced for as
        /// long as the registration lasts, or the collected thunk leaves a dangling pointer.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_RegisterUserCB", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_RegisterUserCB(int CBtype, int command, IntPtr userCB);

        // NEW for 'global' parameter access (implemented at API level to access 'global mruns' setttings
        // ---------------------------------------------------------------------------

        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_SetExposure", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_SetExposure(IntPtr cd, int inst, int enableDoubleExpo, int expo_small, int expo_large);

        /// <summary>
        /// inst goes through unchecked. DRAVANIA_Constants gives INSTANCES as 6, but no managed
        /// code here enforces a range.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_SetTrigger", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_SetTrigger(IntPtr cd, int inst, int mode, int source, int edge, int outputselect, int trigfrq, int trigcnt, int trigoffset);

        /// <summary>
        /// Passes the region and gain for one instance by value in the order startx, starty, width,
        /// height, gainEnable, gain. Swapping two ints still compiles but sends the wrong field,
        /// because the native side sees only positions.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_SetImager", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_SetImager(IntPtr cd, int inst, int startx, int starty, int width, int height, int gainEnable, int gain);

        /// <summary>
        /// Unlike the other setters, active and condition are pointers, so the values must be
        /// placed in unmanaged memory before the call. No count goes with them.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_SetReadInput", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_SetReadInput(IntPtr cd, int inst, IntPtr active, IntPtr condition);


        //
        // get functions
        //
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_GetImager", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetImager(IntPtr cd, int inst, IntPtr startx, IntPtr starty, IntPtr width, IntPtr height, IntPtr gainEnable, IntPtr gain);

        /// <summary>
        /// Each pointer receives one of the values that SetExposure sends as an int, so each needs
        /// writable memory of that size before the call.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_GetExposure", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetExposure(IntPtr cd, int inst, IntPtr enableDoubleExpo, IntPtr expo_small, IntPtr expo_large);

        /// <summary>
        /// Seven output pointers in the same order as SetTrigger's arguments, each written by the
        /// library into caller memory.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_GetTrigger", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetTrigger(IntPtr cd, int inst, IntPtr mode, IntPtr source, IntPtr edge, IntPtr outputselect, IntPtr trigfrq, IntPtr trigcnt, IntPtr trigoffset);

        /// <summary>
        /// Output counterpart of SetReadInput, with the same two pointers.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_GetReadInput", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetReadInput(IntPtr cd, int inst, IntPtr active, IntPtr condition);



        //----------------------------------------------------
        // !processing functions (int world coordinate mechanisms)
        //----------------------------------------------------
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_CreateWorldData", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_CreateWorldData(IntPtr cd, int startX, int width, IntPtr profil, IntPtr world);

        /// <summary>
        /// DateiPfad points to a path that the caller must marshal and later free itself. infoLut
        /// receives the file's info in caller memory.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_ReadLutInfoFile", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_ReadLutInfoFile(IntPtr cd, IntPtr DateiPfad, IntPtr infoLut);

        /// <summary>
        /// Uses the same manual path marshaling as ReadLutInfoFile, with info as the block
        /// exchanged with the library.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_LoadLutFromFile", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_LoadLutFromFile(IntPtr cd, IntPtr DateiPfad, IntPtr info);

        /// <summary>
        /// Save counterpart of LoadLutFromFile, with the same pointer arguments.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_SaveLutToFile", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_SaveLutToFile(IntPtr cd, IntPtr DateiPfad, IntPtr info);

        /// <summary>
        /// Takes no descriptor and works only on the buffers passed in. len is the only count
        /// given, so srW, intens, iS and zS must all be sized for what the library reads and writes
        /// for that len. The four floats go by value.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_RemapWorldToMatrix", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_RemapWorldToMatrix(IntPtr srW, IntPtr intens, int len, float range_start, float range_end, IntPtr iS, IntPtr zS, float offsetZ, float scaleZ);

        /// <summary>
        /// errstr is passed by reference, so the library writes a pointer into the caller's IntPtr.
        /// The signature says nothing about who owns the text behind that pointer.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_GetErrorString", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetErrorString(int error_code, ref IntPtr errstr);

        //
        // new extension commands, from sr_api version 3.1.2

        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_GetModule", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetModule(IntPtr cd, int rowNum, IntPtr name, IntPtr methodName, IntPtr methodCode, IntPtr nextName, IntPtr inst, IntPtr numModule);

        /// <summary>
        /// Writes nextName for the row chosen by rowNum. GetModule reads a row with the same rowNum
        /// and reports numModule through its pointer.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_SetModule", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_SetModule(IntPtr cd, int rowNum, IntPtr nextName);

        /// <summary>
        /// productName is a buffer the caller allocates, and no length is passed, as with
        /// GetSerial.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_GetSensorName", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetSensorName(IntPtr cd, IntPtr productName);

        /// <summary>
        /// packetSize and numProfiles are output pointers here, while SetParamProfile takes the
        /// same two values as plain ints.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_GetParamProfile", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetParamProfile(IntPtr cd, int inst, IntPtr packetSize, IntPtr numProfiles);
        /// <summary>
        /// Setter half of the pair: both values go by value for the given inst.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_SetParamProfile", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_SetParamProfile(IntPtr cd, int inst, int packetSize, int numProfiles);

        /// <summary>
        /// world is an input pointer, and imgX and imgY receive the image coordinates in caller
        /// memory. As elsewhere, no sizes are passed.
        /// </summary>
        [DllImport(DRAVANIA_Config.Dll_x64, EntryPoint = "SR_API_WorldToImage", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_WorldToImage(IntPtr cd, IntPtr world, IntPtr imgX, IntPtr imgY);
    }
}
