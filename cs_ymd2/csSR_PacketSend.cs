namespace CSharp_UI
{
    /// <summary>
    /// One 3D packet as received by callBk_default, handed on to Form1 through GlobalVariables.PacketQueue.
    /// </summary>
    public class csSR_PacketSend
    {
        /// <summary>
        /// Fields follow the parameters of callBk_default in the same order and under the same
        /// names.
        /// </summary>
        public int sensorId;
        public int dattyp;
        public int startX;
        public int height;
        public int width;
        public short[] profile;
        public short[] intensity;
        public short[] llt;
        public int numExtData;
        public int[] extData;
    }
}
