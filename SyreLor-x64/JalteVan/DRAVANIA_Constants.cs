using System;

namespace JalteVan
{
    public class DRAVANIA_Constants
    {
        public const string SR_API_h = "";

        //----------------------------------------------------
        // constants
        //----------------------------------------------------

        public const float BADWORLDVALUE = -9999999.0f;	// bad value for world values 
        public const Int32 MODULNAMESIZE = 256;
        public const Int32 PARREFNAMESIZE = 256;

        public const string SR_API_VERSION = "t3.6.20";		// actual sdk version
        /// <summary>
        /// Informational only; the convention really used is set by CallingConvention.Cdecl on each
        /// DllImport and callback delegate.
        /// </summary>
        public const string LIBCALL = "__cdecl";    // allows to set a calling convention for all API functions
        /// <summary>
        /// The inst argument of SR_API_SetExposure, SR_API_SetTrigger and related calls selects one
        /// of these instances.
        /// </summary>
        public const Int32 INSTANCES = 6;			// max. number of parameter instances
        public const Int32 TCPRECVSIZE = 10000000;


        // Callback message values

        public const Int32 STATE_CAMERA_CLOSED = 0;
        public const Int32 STATE_CONNECT_TO_CAMERA = 10;
        public const Int32 STATE_CONNECT_TO_CAMERA_DELAYED = 20;
        public const Int32 STATE_CAMERA_CONNECTED = 30;

        public const string DEFAULT_IP_ADR = "192.168.178.200";
        public const Int32 DEFAULT_PORT_NUM = 40;

        /// <summary>
        /// Native form of the status callback; Del_MESSAGEHandler mirrors it, with the CAMDESC* and
        /// char* arguments taken as IntPtr.
        /// </summary>
        public const string STATUS_MSG_ARGLST = "CAMDESC* cd, int msgType, int msgdata1, int msgdata2, char *msg";

        public const Int32 MSGTYPE_CONNECTION = 1;
        public const Int32 MSGTYPE_INFO	= 2;
        public const Int32 MSGTYPE_ERROR = 3;
        public const Int32 MSGTYPE_DATA = 4;

        public const Int32 MSGGROUP_STATUS = 1;
        public const Int32 MSGGROUP_SW_APPLICERROR = 2;
        public const Int32 MSGGROUP_HW_APPLICERROR = 3;
        public const Int32 MSGGROUP_API = 4;

        public const Int32 DATATYPE_IO = 1;
        public const Int32 DATATYPE_CAMTEMP = 3;
        public const Int32 DATATYPE_SYSPAR = 10;
        public const Int32 DATATYPE_MPAR = 11;

        /// <summary>
        /// The same numbers repeat across MSGGROUP_* families, so a code has meaning only together
        /// with its group.
        /// </summary>
        public const Int32 MSGGROUP_API_CORRUPTNUMOFCAMS = 1;
        public const Int32 MSGGROUP_API_INVALIDFILENAME = 2;
        public const Int32 MSGGROUP_API_CORRUPTPARAMETER = 3;

        public const Int32 MSGGROUP_STATUS_TCPTIMEOUT = 1;
        public const Int32 MSGGROUP_STATUS_TCPSENDERROR = 2;
        public const Int32 MSGGROUP_STATUS_TCPRECVERROR = 4;
        public const Int32 MSGGROUP_STATUS_FLASHWRITEERROR = 5;
        public const Int32 MSGGROUP_STATUS_FLASHERASEERROR = 6;
        public const Int32 MSGGROUP_STATUS_NOPARAMSLOADED = 7;

        public const Int32 MSGGROUP_SW_APPLICERROR_BUFFER_OVERFLOW = 1;
        public const Int32 MSGGROUP_HW_APPLICERROR_FIFO_OVERFLOW = 2;
        public const Int32 MSGGROUP_HW_APPLICERROR_CORRELATOR_OVERFLOW = 3;
        public const Int32 MSGGROUP_HW_APPLICERROR_CORRELATOR_SPEED = 4;
        public const Int32 MSGGROUP_HW_APPLICERROR_UNKNOWN = 1000;

        public const Int32 CAMERA_DISCONNECTED = 0;
        public const Int32 CAMERA_CONNECTED = 1;

        public const Int32 MSGGROUP_API_INITIALIZED	= 1;
        public const Int32 MSGGROUP_STATUS_REPLY = 1;
        public const Int32 MSGGROUP_STATUS_PARAMS_RECEIVED	= 2;
        public const Int32 MSGGROUP_STATUS_PARAMS_FLASHWRITTEN = 3;     // *** added 14.03.2008

        public const Int32 HEADERSIZE_USER = 9;
        public const float ALIVE_TIMEOUT = 100.0f; //Float for Calc.

		//-------------------------
        // Parameter Handling
        //-------------------------
        
        // setting world data values;
        // in case this value is return from the API function, it means 
        // the value is invalid
        
        public const float NONWORLDMARK = -9999900.0f;			// bad value for world values 
        /// <summary>
        /// Sentinels returned in place of real values; test for them before doing arithmetic,
        /// otherwise they pass as very large negative coordinates.
        /// </summary>
        public const float NONWORLDVALUE = -9999970.0f;
        public const float NONLUTVALUE	= -9999980.0f;			// bad value for lut values 

        // description sizes
        public const Int32 FILENAMESIZE = 260;
        /// <summary>
        /// Four bytes, one per octet of an IPv4 address.
        /// </summary>
        public const Int32 IPADRSIZE = 4;
        /// <summary>
        /// A MAC address is six bytes; the buffer passed to SR_API_GetMACAdr is sized by this
        /// value.
        /// </summary>
        public const Int32 MACSIZE = 6;
        public const Int32 SERIALSIZE = 5;
        public const Int32 CAMVERSIONSIZE = 64;
        public const Int32 USERDATASIZE	= 512;

        public const Int32 LASER_PULSED = 0;
        public const Int32 LASER_CONTINOUS = 1;
        /// <summary>
        /// Values overlap across the laser groups because each group feeds a different argument of
        /// SR_API_SetLaser: pulse_mode, external_mode and enable.
        /// </summary>
        public const Int32 LASER_SW_ONLY = 0;
        public const Int32 LASER_EXT_ON = 1;
        public const Int32 LASER_ENABLE = 1;
        public const Int32 LASER_DISABLE = 0;
        
        /// <summary>
        /// Kept outside the 0/1 range used by the other laser values so it cannot collide with
        /// them.
        /// </summary>
        public const Int32 LASER_DONOTCHANGE = 99;
        
        /// <summary>
        /// Values for the val argument of SR_API_SetOutput.
        /// </summary>
        public const Int32 IO_HIGH = 1;
        public const Int32 IO_LOW = 0;

        // frame data types for all types of callback functions

// 1st param of callback function, not used
        public const Int32 DATATYPE_RAWIMAGE = 0;
// legacy mode types

// user gets a pointer to the requested data within the allocated callback
        public const Int32 DATATYPE_PROFILE = 1;
        public const Int32 DATATYPE_INTENSITY = 2;
        public const Int32 DATATYPE_PROFILE_PLUS_INTENSITY = 3;
        // same as SRCB_CAMDATAMODE with additional ext_data which may or may not be present
        public const Int32 DATATYPE_ADVANCED = 4;

        // raw data packet types
        public const Int32 SRCB_RAWDATAMODE = 0;
        public const Int32 SRCB_CAMDATAMODE = 1;
        public const Int32 SRCB_CAMDATAEXTMODE = 2;
        public const Int32 SRCB_PIXELMODE = 3;

        public const Int32 SRCB_SENSORDEFAULTMODE = 10; // Selects most feature rich defined mode of a sensor. No sensor Specific Callback Data desired

        // int raw data frame:

        // currently we allow up to 32 camera data in the raw callback, so that
        // implies max 32 possible channels in the data extended packet,
        // if in the future more are zequired this value must be increased
        // in number of registers (equals number of ints) in packet
        public const Int32 MAXNUM_SRCB_RAWDATA = 32;
        public const Int32 MAXNUM_SRCB_CAMDATA = 8;
        public const Int32 MAXNUM_SRCB_CAMDATAEXT = 2;
        public const Int32 MAXNUM_SRCB_PIXELMODE = 2;
        // CAMCB_RESERVED + useful number is reserved for callback mapping on runtime
        public const Int32 CAMCB_RESERVED = (-4095);

        public const Int32 DEFAULT_LIVEIMAGE_CHANNEL = 32784;
        public const Int32 DEFAULT_PROFILEIMAGE_CHANNEL = 32800;

        public const Int32 EXTMODE_BUFSIZE = 10000000;
        public const Int32 EXTMODE_EXTDATASIZE = 10000;

        public const Int32 MAXNUMSRPIXEL = 10000;
    }


}
