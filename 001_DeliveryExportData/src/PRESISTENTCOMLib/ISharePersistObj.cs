namespace PRESISTENTCOMLib
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport]
    [TypeIdentifier]
    [Guid("A261A19F-E81B-4915-A1AE-9DBFCC7576AB")]
    public interface ISharePersistObj
    {
        /// <summary>
        /// Both members map to fixed DispIds of the COM object and must keep them.
        /// </summary>
        string Name { [return: MarshalAs(UnmanagedType.BStr)] [DispId(7)] get; [DispId(7)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        int IntOID { [DispId(8)] get; [DispId(8)] [param: In] set; }
    }
}
