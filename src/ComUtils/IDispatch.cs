using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace ComUtils
{
    // COM's IDispatch, which .NET does not make public. Its methods are called by slot order, so
    // GetTypeInfoCount stands before GetTypeInfo although nothing calls it.
    [ComImport]
    [Guid("00020400-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDispatch
    {
        int GetTypeInfoCount();
        void GetTypeInfo(int iTInfo, int lcid, out ITypeInfo typeInfo);
    }
}
