using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace PRESISTENTCOMLib
{    
    [Guid("93355BF3-5016-4818-B651-85D3E674D934"),
        TypeIdentifier,
        ComImport]
    public interface IPersistentSet
    {
        /// <summary>
        /// Returns the set's items as a 1-based collection.
        /// </summary>
        [DispId(5)][return: MarshalAs(UnmanagedType.Interface)]
        IPsetItemCol GetPsetItemCol();
        
        /// <summary>
        /// List collection of ISharePers Interfaces as the outcome of query
        /// </summary>
        /// <param name="pQuery">The query is just the how clause of the select stmt</param>
        /// <returns>The collection of objects</returns>
        [DispId(7)][return: MarshalAs(UnmanagedType.Interface)]
        IPsetItemCol StrSeek([In, MarshalAs(UnmanagedType.BStr)] string pQuery);
    }

    [Guid("BE60F9C3-26C3-4E41-95CD-8811CDC7A9DD"),
        TypeIdentifier,
        ComImport]
    public interface IPsetItemCol
    {
        /// <summary>
        /// The index is 1-based; callers here read the first match with Item(1).
        /// </summary>
        [DispId(1)][return: MarshalAs(UnmanagedType.Interface)]
        ISharePersistObj Item([In] int index);

        [DispId(2)]
        int Count();
    }

    /// <summary>
    /// ISharePersistentObject
    /// </summary>
    [Guid("A261A19F-E81B-4915-A1AE-9DBFCC7576AB"),
        TypeIdentifier,
        ComImport]
    public interface ISharePersistObj
    {
        /// <summary>
        /// The HRESULT is returned as an int; callers here ignore it.
        /// </summary>
        [DispId(3)][return: MarshalAs(UnmanagedType.Error)]
        int Update();
        
        [DispId(6)]
        void Refresh();

        string Name { [DispId(7)][return: MarshalAs(UnmanagedType.BStr)] get; [DispId(7)][param: In, MarshalAs(UnmanagedType.BStr)] set; }

        int IntOID { [DispId(8)] get; [DispId(8)][param: In] set; }
    }

}
