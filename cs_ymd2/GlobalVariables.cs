using System.Collections.Generic;

namespace CSharp_UI
{
    /// <summary>
    /// State shared between the sensor's callback thread (MainWindow) and Form1; lock PacketQueue to use it.
    /// </summary>
    public static class GlobalVariables
    {
        public static int count;
        /// <summary>
        /// Null until the MainWindow constructor creates it; lock on null throws.
        /// </summary>
        public static Queue<csSR_PacketSend> PacketQueue;
    }
}
