/*
 * Holds the native library file names that the DllImport declarations refer to.
 */
namespace JalteVan
{
    class DRAVANIA_Config
    {
        public const string Dll_x64 = "SR_API-x64.dll";
        public const string Dll_x32 = "SR_API.dll";
    }
}
