namespace PRESISTENTCOMLib
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Only the members used here are declared; DispId values must match the COM type library.
    /// </summary>
    [ComImport]
    [Guid("93355BF3-5016-4818-B651-85D3E674D934")]
    [TypeIdentifier]
    public interface IPersistentSet
    {
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(7)]
        IPsetItemCol StrSeek([In, MarshalAs(UnmanagedType.BStr)] string pQuery);
    }
}
