/*
 * COM interop view of a material order that extends IOrder and ISharePersistObj. It exposes
 * saving, a name, adding order items, an entry date and an associate.
 */
using System;
using System.Runtime.InteropServices;
using ACCOUNTABILITYCLASSESLib;
using DATACLASSESLib;
using PRESISTENTCOMLib;

namespace ORDERSERVERLib
{
    [ComImport, TypeIdentifier, Guid("88914936-C99B-11D3-97D9-0000E847A92C")]
    public interface IMaterialOrder : IOrder, ISharePersistObj
    {
        /// <summary>
        /// Reuses DispId 3 from ISharePersistObj.Update; the int return is marshalled as an HRESULT
        /// status code.
        /// </summary>
        [DispId(3)][return: MarshalAs(UnmanagedType.Error)]
        int Update();

        string Name { [DispId(7)][return: MarshalAs(UnmanagedType.BStr)] get; [DispId(7)][param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(10)]
        int AddOrderItem([In, MarshalAs(UnmanagedType.Interface)] OrderItem The_OrderItem);

        /// <summary>
        /// UnmanagedType.Struct on an object property marshals the date as a VARIANT.
        /// </summary>
        object DateIn { [DispId(21)][return: MarshalAs(UnmanagedType.Struct)] get; [DispId(21)][param: In, MarshalAs(UnmanagedType.Struct)] set; }

        [DispId(30)]
        void PutAssociate([In, MarshalAs(UnmanagedType.Interface)] IFinanceParty theAssociate);
        
    }
}
