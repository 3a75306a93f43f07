/*
 * Describes the host's COM dialog interface, identified by its GUID, which ExportOrder implements.
 * The DispIds fix the dispatch numbers of ViewModal, View and Caption for late-bound callers.
 */
namespace UIACTIVEXLib
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport]
    [Guid("8939FD72-07D4-4037-AD9E-76996ACBA163")]
    public interface IDialog
    {
        [DispId(1)]
        int ViewModal([In, MarshalAs(UnmanagedType.IUnknown)] object Object);
        [DispId(2)]
        int View([In, MarshalAs(UnmanagedType.IUnknown)] object Object, [In] int ParentWindow, [In] int ViewInFrame);
        string Caption { [return: MarshalAs(UnmanagedType.BStr)] [DispId(3)] get; [DispId(3)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
    }
}
