/*
 * COM interop view of a sellable product with a double price and amount and an interface-typed VAT
 * category at DispId 12.
 */
using System;
using System.Runtime.InteropServices;
using ENTITLEMENTSLib;
using UNITMEASURELib;

namespace ORDERSERVERLib
{
    [ComImport, TypeIdentifier, Guid("808FF290-162B-4BD7-A5C9-479294755BA0")]
    public interface ISaleProduct
    {
        double Price { [DispId(10)] get; [DispId(10)][param: In] set; }

        double Amount { [DispId(11)] get; [DispId(11)][param: In] set; }

        ORDERSERVERLib.VatCategory vat { [DispId(12)][return: MarshalAs(UnmanagedType.Interface)] get; [DispId(12)][param: In, MarshalAs(UnmanagedType.Interface)] set; }
    }
}
