/*
 * COM interop price list whose GetPriceFor returns the price record for a sale product;
 * CreateIfNotExist is an int flag.
 */
using System;
using System.Runtime.InteropServices;
using PRESISTENTCOMLib;

namespace ORDERSERVERLib
{
    [ComImport, TypeIdentifier, Guid("5D96D71A-D7D2-4D09-A2DF-A1D8607FF2D5")]
    public interface IPriceList : ISharePersistObj
    {
        [DispId(9)][return: MarshalAs(UnmanagedType.Interface)]
        ORDERSERVERLib.ProductPrice GetPriceFor([In, MarshalAs(UnmanagedType.Interface)] ORDERSERVERLib.SaleProduct TheProduct, [In] int CreateIfNotExist);
    }
}
