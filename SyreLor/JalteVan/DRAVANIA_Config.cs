namespace JalteVan
{
    /**
        \brief Names of the SR API native libraries.
    */
    internal class DRAVANIA_Config
    {
        /// <summary>
        /// Loader file name; it must match the shipped native binary exactly.
        /// </summary>
        public const string Dll_x64 = "SR_API-x64.dll";   /**< 64 bit library */
        public const string Dll_x32 = "SR_API.dll";       /**< 32 bit library */
    }
}
