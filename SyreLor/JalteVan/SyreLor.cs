/**
	\file	SyreLor.cs
	\brief	This namespace JalteVan contains the methods for using the SR Sensor C#-API.
	\see	DRAVANIA_Config.cs
*/

using System;
using System.Runtime.InteropServices;

namespace JalteVan
{
#region Definitions shared with C or API_Sample
    /**
        \brief	Constants from SR_API_Constants.h.
    */
    public class DRAVANIA_Constants
    {
        public const string SR_API_h = "";                  /**< SR_API.h include file */

        /// <summary>
        /// Sentinel stored in place of a world coordinate. At this magnitude a float steps by 1, so
        /// -9 999 990 is stored exactly and equality tests against it hold.
        /// </summary>
        public const float BADWORLDVALUE = -9.99999E+06f;           /**< Bad world value */
        /// <summary>
        /// Length of a native fixed-size name field. Keep it equal to the native definition,
        /// because changing it here resizes nothing on the native side.
        /// </summary>
        public const int   MODULNAMESIZE = 256;                     /**< Max. module name length */

        /// <summary>
        /// Same rule as MODULNAMESIZE: this must mirror the native length.
        /// </summary>
        public const int PARREFNAMESIZE  = 256;                     /**< Max. name length of parameter reference */

        public const string SR_API_VERSION = "t3.6.20";             /**< Version string */

        /* Calling conventions */
        public const string LIBCALL = "__cdecl";                              /**< Function call conventions  \verbatim embed:rst:inline :ref:`Calling_Conventions` \endverbatim */

        /* maximum number of camera instances possible in SR_API */
        public const int INSTANCES = 6;

        /* Size of the data buffer for reception of tcp data */
        public const int TCPRECVSIZE = 10000000;   /**< TCP receive buffer size */

        /* callback messages types of camera */
        public const int STATE_CAMERA_CLOSED = 0x0;
        /// <summary>
        /// States rise in steps of ten through a connection: 0 closed, 10 connecting, 20 connecting
        /// delayed, 30 connected. They arrive from native code, so the values must match it
        /// exactly.
        /// </summary>
        public const int STATE_CONNECT_TO_CAMERA = 0xA;
        public const int STATE_CONNECT_TO_CAMERA_DELAYED = 0x14;
        public const int STATE_CAMERA_CONNECTED = 0x1E;

        /* default IP-adress and port number */
        public const string DEFAULT_IP_ADR = "192.168.178.200";   /**< Default IP address of sensor */
        public const int DEFAULT_PORT_NUM = 40;                   /**< Default port number of sensor */

        /* parameter list for callback messages */
        public const string STATUS_MSG_ARGLST = "CAMDESC* cd, int msgType, int msgdata1, int msgdata2, char *msg";
     
        /* message types of callback functions */
        public const int MSGTYPE_CONNECTION  = 1;
        /// <summary>
        /// These are the values seen as msgType in Del_MESSAGEHandler, and they must equal the
        /// native codes.
        /// </summary>
        public const int MSGTYPE_INFO        = 2;
        public const int MSGTYPE_ERROR       = 3;
        public const int MSGTYPE_DATA        = 4;

        /// <summary>
        /// Sub-codes in the lists below are numbered separately in each group. For example, 1 means
        /// TCP timeout in the status group but buffer overflow in the software error group, so a
        /// sub-code means nothing without its group.
        /// </summary>
        public const int MSGGROUP_STATUS             = 1;
        public const int MSGGROUP_SW_APPLICERROR     = 2;
        public const int MSGGROUP_HW_APPLICERROR     = 3;
        public const int MSGGROUP_API                = 4;

        /// <summary>
        /// These data codes share values with the data callback codes further down. 1 is also
        /// DATATYPE_PROFILE and 3 is also DATATYPE_PROFILE_PLUS_INTENSITY, so the two sets are told
        /// apart only by context, not by value.
        /// </summary>
        public const int DATATYPE_IO      = 1;
        public const int DATATYPE_CAMTEMP = 3;
        public const int DATATYPE_SYSPAR  = 10;
        public const int DATATYPE_MPAR    = 11;

        /// <summary>
        /// API group sub-codes are numbered from 1, like every other group.
        /// </summary>
        public const int MSGGROUP_API_CORRUPTNUMOFCAMS  = 1;
        public const int MSGGROUP_API_INVALIDFILENAME   = 2;
        public const int MSGGROUP_API_CORRUPTPARAMETER  = 3;

        /// <summary>
        /// Value 3 has no entry among these status sub-codes. The numbers mirror the native ones
        /// and are not consecutive.
        /// </summary>
        public const int MSGGROUP_STATUS_TCPTIMEOUT          = 1;
        public const int MSGGROUP_STATUS_TCPSENDERROR        = 2;
        public const int MSGGROUP_STATUS_TCPRECVERROR        = 4;
        public const int MSGGROUP_STATUS_FLASHWRITEERROR     = 5;
        public const int MSGGROUP_STATUS_FLASHERASEERROR     = 6;
        public const int MSGGROUP_STATUS_NOPARAMSLOADED      = 7;

        public const int MSGGROUP_SW_APPLICERROR_BUFFER_OVERFLOW       = 1;

        /// <summary>
        /// Hardware sub-codes start at 2, and 1 has no entry in this group.
        /// </summary>
        public const int MSGGROUP_HW_APPLICERROR_FIFO_OVERFLOW         = 2;
        public const int MSGGROUP_HW_APPLICERROR_CORRELATOR_OVERFLOW   = 3;
        public const int MSGGROUP_HW_APPLICERROR_CORRELATOR_SPEED      = 4;

        /// <summary>
        /// Catch-all hardware code, placed well clear of the specific codes 2 to 4.
        /// </summary>
        public const int MSGGROUP_HW_APPLICERROR_UNKNOWN               = 1000;

        /// <summary>
        /// Binary connection flag, separate from the STATE_ values: connected is 1 here but 0x1E
        /// there.
        /// </summary>
        public const int CAMERA_DISCONNECTED = 0x0;
        public const int CAMERA_CONNECTED    = 0x1;

        /// <summary>
        /// Shares the value 1 with sub-codes of other groups, so it is meaningful only within the
        /// API group.
        /// </summary>
        public const int MSGGROUP_API_INITIALIZED = 1;

        /// <summary>
        /// These status sub-codes reuse 1 to 3 from the status error list above, so 1 is also
        /// TCPTIMEOUT. The message type must be checked to tell a reply from a timeout.
        /// </summary>
        public const int MSGGROUP_STATUS_REPLY             = 0x1;
        public const int MSGGROUP_STATUS_PARAMS_RECEIVED   = 0x2;
        public const int MSGGROUP_STATUS_PARAMS_FLASHWRITTEN = 0x3;

        public const int HEADERSIZE_USER = 9;
        public const float ALIVE_TIMEOUT = 100.0f;  /**< Limit of time in seconds for a timeout event */

        /// <summary>
        /// All sentinels lie at or below this mark (-9 999 900 against -9 999 970 to -9 999 990),
        /// so one comparison against it can catch every one of them. Each is an integer value that
        /// a float holds exactly.
        /// </summary>
        public const float NONWORLDMARK        = -9.9999E6f;    /**< Mark for any NONWORDVALUE bit combination - used for error checks */
        /// <summary>
        /// -9 999 970 in float, distinct from NONLUTVALUE and BADWORLDVALUE by whole steps, so the
        /// three cannot be confused after a round trip through float.
        /// </summary>
        public const float NONWORLDVALUE       = -9.99997E6f;   /**< Value for non-world data, ex. if ProfileData == 0 -> WorldData = NONWORLDVALUE */
        /// <summary>
        /// -9 999 980, between NONWORLDVALUE and BADWORLDVALUE, and still below NONWORLDMARK.
        /// </summary>
        public const float NONLUTVALUE         = -9.99998E6f;   /**< Value for data deleted by LUT */


        /// <summary>
        /// 260 follows the Windows path limit, so a field of this size holds at most 259 characters
        /// plus the terminating null.
        /// </summary>
        public const int FILENAMESIZE = 260;  /**< Max. length of filename (windows convention) */

        /// <summary>
        /// Byte counts rather than string lengths: 4 bytes hold an IPv4 address and 6 bytes a MAC
        /// address.
        /// </summary>
        public const int IPADRSIZE    =     4;  /**< size of camera's IP address */
        public const int MACSIZE      =     6;  /**< size of camera's MAC address */
        public const int SERIALSIZE   =     5;  /**< size of camera's serial number */
        /// <summary>
        /// SR_API_GetCamVersions fills two version strings, one for software and one for hardware,
        /// each limited to this size.
        /// </summary>
        public const int CAMVERSIONSIZE =  64;  /**< size of camera's version string */

        public const int USERDATASIZE = 512;  /**< size of user data section file */

        /* constants for laser control */
        public const int LASER_PULSED      = 0;        /**< Laser pulsed mode        */
        /// <summary>
        /// Values for the pulse_mode argument of SR_API_SetLaser.
        /// </summary>
        public const int LASER_CONTINOUS   = 1;        /**< Laser continuous mode    */

        /// <summary>
        /// Values for the external_mode argument of SR_API_SetLaser.
        /// </summary>
        public const int LASER_SW_ONLY     = 0;        /**< Laser only software mode */
        public const int LASER_EXT_ON      = 1;        /**< Laser software or external mode */

        /// <summary>
        /// Values for the enable argument of SR_API_SetLaser.
        /// </summary>
        public const int LASER_ENABLE      = 1;        /**< Laser on                 */
        public const int LASER_DISABLE     = 0;        /**< Laser off                */

        /// <summary>
        /// 99 lies outside every 0 and 1 setting above, so it can never be taken for a real mode.
        /// </summary>
        public const int LASER_DONOTCHANGE = 99;       /**< Laser do not change     */

        /* constants for output */
        public const int IO_HIGH          = 1;        /**< Output is high  */
        /// <summary>
        /// Levels for the val argument of SR_API_SetOutput, and the values SR_API_GetInput reports.
        /// </summary>
        public const int IO_LOW           = 0;        /**< Output is low   */

        /* constants for the data callback */
        public const int DATATYPE_RAWIMAGE                = 0;       /**< Data contains raw image - odelete */
        public const int DATATYPE_PROFILE                 = 1;       /**< Data contains profile consisting of intensity + z - values */
        public const int DATATYPE_INTENSITY               = 2;       /**< Data contains intensity - odelete */
        public const int DATATYPE_PROFILE_PLUS_INTENSITY  = 3;       /**< Data contains profile and intensity - odelete */
        public const int DATATYPE_ADVANCED   = 4;      /**< Data contains profile and additional data - odelete */

        /* data mode for SR C API */
        public const int SRCB_RAWDATAMODE   = 0;                 /**< C API - data callback with a raw data package */
        /// <summary>
        /// Modes 0 to 3 each have a matching MAXNUM_ entity limit below. Mode 10 is set apart from
        /// that range and has no limit listed.
        /// </summary>
        public const int SRCB_CAMDATAMODE   = 1;                 /**< C API - data callback with Intensity, Profile and additional data */
        public const int SRCB_CAMDATAEXTMODE= 2;                 /**< C API - data callback with user defined data */
        public const int SRCB_PIXELMODE     = 3;                 /**< C API - data callback with intensity and distance value as a setup by the profile parameter set */

        // additional data mode for getting data of C API in C++ or C# (object)
        public const int SRCB_SENSORDEFAULTMODE = 10;            /**< C API - data callback with default entities for the respective sensor type */

        // number of data entities for general entities in function calls
        public const int MAXNUM_SRCB_RAWDATA      = 32;         /**< Maximum number of data entities in SRCB_RAWDATAMODE */
        /// <summary>
        /// Per-mode entity limits: 32 in raw mode, 8 in camera data mode, 2 in extended mode and 2
        /// in pixel mode.
        /// </summary>
        public const int MAXNUM_SRCB_CAMDATA      =  8;         /**< Maximum number of data entities in SRCB_CAMDATAMODE */
        public const int MAXNUM_SRCB_CAMDATAEXT   =  2;         /**< Maximum number of data entities in SRCB_CAMDATAEXTMODE */
        public const int MAXNUM_SRCB_PIXELMODE    =  2;         /**< Maximum number of data entities in SRCB_PIXELMODE */

        /* data type flag for returned camera data */
        public const int CAMCB_RESERVED      = -4095;    /**< Delete channel */
  
        /* predefined default channels for visualisation */
        public const int DEFAULT_LIVEIMAGE_CHANNEL    = (0x8000 + 16);          /**< C API - Channel Intensity  */
        /// <summary>
        /// Both channels have bit 15 set. Live is 0x8000 + 16 = 32784 and profile is 0x8000 + 32 =
        /// 32800, so they sit 16 apart.
        /// </summary>
        public const int DEFAULT_PROFILEIMAGE_CHANNEL = (0x8000 + 16 + 16);     /**< C API - Channel Profile  */

        /* extended mode constants */
        public const int EXTMODE_BUFSIZE = 10000000;    /**<  Buffer size of temporary buffer for user data */
        /// <summary>
        /// A temporary buffer of EXTMODE_BUFSIZE = 10 000 000 bytes holds 1000 packets of this
        /// size.
        /// </summary>
        public const int EXTMODE_EXTDATASIZE = 10000;   /**<  Size of tcp packet */

        /* Number of picels in one row or data with 2 x 32bit per pixel*/
        public const int MAXNUMSRPIXEL = 10000;         /**<  Realtive to TCPRECVSIZE = 10000000 */
    }
#endregion

    /**
		\brief Native function prototypes of the SR API DLL
	*/
    internal class DRAVANIA_NativeFunctions
    {
    	/** 
	    \brief Callback data prototype
	    */
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int CBUserFunction(IntPtr cdPtr, int      dattyp,
                                            int startX, int  height, int width,
                                            IntPtr pdata);

        /** 
        \brief Callback data prototype for default data types
        */
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int CBUserFunctionDefault(IntPtr cdPtr, int  dattyp,
                                            int startX, int  height, int width,
                                            IntPtr profile, IntPtr intensity, IntPtr llt, int extDataLen, IntPtr extData);

        /**
        \brief Callback data prototype for extended user data type
        */
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int CBUserFunctionExtData(IntPtr cdPtr, int dattyp,
                                            int startX, int height, int width,
                                            IntPtr sensorData, int extDataLen, IntPtr extData);

        /**
        \brief Callback status message prototype
        */
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int Del_MESSAGEHandler(IntPtr cdPtr, int msgType, int msgdata1, int msgdata2, IntPtr msg);



        /* ###########################################*/
        /* SR main module API  */
        /* ###########################################*/

        /* version and library functions */
        /**
			\brief fills apiver with the API-version and returns 0, if successful
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetAPIVersion(ref IntPtr apiver);

        /**
			\brief starts an instance of the API library, reads the camera parameters from the files 
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_Init(Del_MESSAGEHandler userCB_StatusMessage);

        /**
			\brief stops all instances of the API library    
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_Exit();


        /* connection to camera */
        /**
			\brief starts the communication with camera number i_camnum
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_StartCameraConnectionManagement(IntPtr cd);

        /**
			\brief stops the camera communication, but keeps the data in camera_desc
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_StopCameraConnectionManagement(IntPtr cd);


        /* sending commands to camera */
        /**
			\brief sends the camera's parameters to the camera
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_SendParsToCam(IntPtr cd);

        /**
			\brief start command
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_StartCam(IntPtr cd);

        /**
			\brief stop command
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_StopCam(IntPtr cd);


        /* sending commands to camera */
        /**
			\brief fills the cameradateien struct with data from the file with the name filename
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_ReadCamParsFromFile(String filename);

        /**
			\brief Same as SR_API_ReadCamParsFromFile.
           Used to pass filesnames as not null terminated strings.
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_Update_Cam(IntPtr cd, IntPtr filename); 

        /* camera IP settings */
        /**
			\brief change the camera's IP settings
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_ChangeIp(IntPtr cd, IntPtr newipadr, ushort newport);

        /* Read-Out of camera's serial number and hardware addres */
        /**
			\brief get the camera's MAC number
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetMACAdr(IntPtr cd, IntPtr mac);

        /**
			\brief get the camera's serial number
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetSerial(IntPtr cd, IntPtr serial);

        /**
        \brief get the camera's versions
        */
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetCamVersions(IntPtr cd, IntPtr version_sw, IntPtr version_hw);

        /* Read-Out and settings of camera's sensor informations */
        /**
			\brief get the camera's sensor part number
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetSensorType(IntPtr cd, IntPtr partNumber);

        /**
			\brief set the camera's sensor part number
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_SetSensorType(IntPtr cd, IntPtr partNumber);

        /**
			\brief get the camera's sensor size
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetSensorSize(IntPtr cd, IntPtr width, IntPtr height);

        /**
			\brief get the camera's sensor center position
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetSensorCenterPosition(IntPtr cd, IntPtr centerX, IntPtr centerY);

        /**
			\brief get the camera's sensor name
        */
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetSensorName(IntPtr cd, IntPtr productName);

        /* parameter of laser */
        /**
			\brief set laser parameters
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_SetLaser(IntPtr cd, int pulse_mode, int external_mode, int enable, int power);


        /* output */
        /**
			\brief set output
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_SetOutput(IntPtr cd, int channel, int val);

        /* input */
        /**
			\brief get input
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetInput(IntPtr cd, int channel, IntPtr val);

        /* Callback methods */
        /**
			\brief registers a callback function
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_RegisterUserCB(int CBtype, int command, IntPtr userCB);


    /* ########################################################*/
        /* parameters used for end-user SR Sensor API (only) */
    /* #########################################################*/
        /**
			\brief sets the exposure parameters
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_SetExposure(IntPtr cd, int inst, int enableDoubleExpo,
                                                    int expo_small, int expo_large);

        /**
			\brief sets the mode for the trigger signal, t_cycl inthe number of 25ns clocks
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_SetTrigger(IntPtr cd, int inst,
                                                    int mode, int source, int edge, int outputselect, int trigfrq, int trigcnt, int trigoffset);

        /**
			\brief sets the image section of the sensor
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_SetImager(IntPtr cd, int inst,
                                                    int startx, int starty,
                                                    int width, int height, int gainEnable, int gain);

        /**
			\brief determines wether read-in pulses are active (if isn't the case, the signal will be ignored) and if 
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_SetReadInput(IntPtr cd, int inst, IntPtr active, IntPtr condition);


        /* gets */
        /**
			\brief gets the exposure parameters
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetExposure(IntPtr cd, int inst, 
                                                    IntPtr enableDoubleExpo, 
                                                    IntPtr expo_small, 
                                                    IntPtr expo_large);

        /**
			\brief gets the modus for the trigger signal, t_cycl inthe number of 25ns clocks
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetTrigger(IntPtr cd, int inst, 
                                                    IntPtr mode, IntPtr source, IntPtr edge, IntPtr outputselect,
                                                    IntPtr trigfrq, IntPtr trigcnt, IntPtr trigoffset);

        /**
			\brief gets the image section of the sensor
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetImager(IntPtr cd, int inst, 
                                                    IntPtr startx, IntPtr starty,
                                                    IntPtr width, IntPtr height, IntPtr gainEnable, IntPtr gain);

        /**
			\brief determins wether read-in pulses are active (if isn't the case, the signal will be ignored) and if 
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetReadInput(IntPtr cd, int inst, IntPtr active, IntPtr condition);


        /* ###########################################*/
        /* helpful packet processing Functions  */
        /* ###########################################*/
    
        /**
			\brief performs end-user related conversion of one profile to world data
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_CreateWorldData(IntPtr cd, int startX, int width,
				IntPtr profil, IntPtr world);


        /* Functions for lookup tables */ 
        /**
			\brief reads the LUT info file
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_ReadLutInfoFile(IntPtr cd, IntPtr DateiPfad, IntPtr infoLut);

        /**
			\brief loads the LUT data from the file selected by DateiPfad and LutinfoFile
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_LoadLutFromFile(IntPtr cd, IntPtr DateiPfad, IntPtr info);

        /**
			\brief stores the LUT data into the file selected by DateiPfad and LutinfoFile
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_SaveLutToFile(IntPtr cd, IntPtr DateiPfad, IntPtr info);

        /* Functions for data remapping */ 
        /**
			\brief perform the remapping of world coordinates to a 2d matrix
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_RemapWorldToMatrix(IntPtr srW, IntPtr intens, int len,float range_start, float range_end, 
                IntPtr iS, IntPtr zS, float offsetZ, float scaleZ);
        

        /* ###########################################*/
        /* MISC SR APIfunctions and helpers  */
        /* ###########################################*/

        /**
			\brief provides clear text in the variable errstr version that matches the error_code returned by other functions
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetErrorString(int error_code, ref IntPtr errstr);

        /* ###########################################*/
        /* ###### Modul parameter access ############*/
        /* ###########################################*/
        /**
		\brief Gets all parameters of one module in addition to an information string with reference
        parameters as they are used and their configuration
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetModule(IntPtr cd, int rowNum, IntPtr name, 
			IntPtr methodName, IntPtr methodCode, 
			IntPtr nextName,  IntPtr inst, IntPtr numModule);


        /**
			\brief Sets all parameters of one module
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_SetModule(IntPtr cd, int rowNum, IntPtr nextName);



         /* ###########################################*/
        /* ###### Profil parameter access ############*/
        /* ###########################################*/
        /**
		\brief Gets sent parameters of overall profile
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_GetParamProfile(IntPtr cd, int inst, IntPtr packetSize, IntPtr numProfiles);


        /**
		\brief Sets parameters of overall profile that are valid after the next start of the camera
		*/
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_SetParamProfile(IntPtr cd, int inst, int packetSize, int numProfiles);


        /* ###########################################*/
        /* utilities                                  */
        /* ###########################################*/

        /**
        \brief transform world coordinates into image coordinates in pixel
        */
        [DllImport(DRAVANIA_Config.Dll_x32, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SR_API_WorldToImage(IntPtr cd,IntPtr world, IntPtr imgX, IntPtr imgY);
    };


}
