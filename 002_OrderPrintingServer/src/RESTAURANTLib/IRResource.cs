/*
 * COM interop view of a resource with a single integer resNumber property.
 */
using System;
using System.Runtime.InteropServices;

namespace RESTAURANTLib
{
    [Guid("15D5A2FE-90CD-464C-AE88-ED3B12CD8028"),
        TypeIdentifier,
        ComImport]
    public interface IRResource
    {
        int resNumber { [DispId(15)] get; [DispId(15)][param: In] set; }
    }
}
