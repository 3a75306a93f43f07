namespace PRESISTENTCOMLib
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport]
    [TypeIdentifier]
    [Guid("BE60F9C3-26C3-4E41-95CD-8811CDC7A9DD")]
    public interface IPsetItemCol
    {
        /// <summary>
        /// Index is 1-based, as used by the list adapter and the price list lookup.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(1)]
        ISharePersistObj Item([In] int index);

        [DispId(2)]
        int Count();
    }
}
