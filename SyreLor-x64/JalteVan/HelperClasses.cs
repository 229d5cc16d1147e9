/*
 * Declares two value types for native interop: a camera descriptor whose fields are laid out in
 * declaration order for marshalling, with fixed-length inline strings and arrays, and a
 * three-integer point.
 */
using System;
using System.Runtime.InteropServices;

namespace JalteVan 
{
    internal struct CAMDESC 
    {
        /// <summary>
        /// Field order defines the unmanaged layout, so reordering or inserting fields shifts every
        /// later offset.
        /// </summary>
        public int cam_index;
        /// <summary>
        /// ByValTStr embeds a fixed 260-character buffer inline; longer strings are truncated, with
        /// one slot kept for the terminator.
        /// </summary>
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 260)] //: CAMNAMELENGTH
        public string name;
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 17)] //: IPADDRLENGTH
        public string IPAdr;
        public ushort portnum;
        public int command;
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 9)] //: UDPHEADERLENGTH
        public string header;
        /// <summary>
        /// Raw pointers are copied as plain addresses; this struct never allocates or frees them.
        /// </summary>
        public IntPtr pcamdata;
        public int camdatasize;
        public int dataavailable;
        public int connectionstate;
        public int tcp_handle;
        public int active;
        public int alive_time;
        public int archiv_active;
        public int archiv_handle;
        public int acknowledge;
        public IntPtr lut;
        public IntPtr usercbf;
        /// <summary>
        /// Inlines exactly four 32-bit integers rather than a pointer to an array.
        /// </summary>
        [MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = UnmanagedType.I4)]
        public int[] digio_out;
        [MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = UnmanagedType.I4)]
        public int[] digio_in;
        public int laser_status;
        public int laserlight;
        public int fps;
        public int tps;
        public float Temp;
        public int running;
    };

    /// <summary>
    /// Punkt-Koordinaten
    /// </summary>
    internal struct SRPIXEL 
    {
        /// <summary>
        /// Three consecutive ints give a 12-byte layout.
        /// </summary>
        public int x;
        public int y;
        public int z;
    }
}
