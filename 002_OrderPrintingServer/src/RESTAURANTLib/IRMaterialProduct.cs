/*
 * COM interop view of a restaurant product that extends the material and sale product interfaces.
 * It adds stock decrease, a default unit and product flags.
 */
using System;
using System.Runtime.InteropServices;
using ORDERSERVERLib;
using UNITMEASURELib;
using PRESISTENTCOMLib;
using DATACLASSESLib;
using ENTITLEMENTSLib;

namespace RESTAURANTLib
{
    [ComImport, TypeIdentifier, Guid("5BCF4A04-8595-4A61-B402-E4C6C5E59CB2")]
    public interface IRMaterialProduct : IMaterialProduct, ISaleProduct
    {
        /// <summary>
        /// Order.TransferData passes the line amount, which is negative for canceled orders,
        /// together with DefUnit.
        /// </summary>
        [DispId(8)]
        double DecreaseAmount([In] double Amount, [In, MarshalAs(UnmanagedType.Interface)] IUnit UnitMeasure);

        /// <summary>
        /// new hides ISaleProduct.vat while keeping the same DispId 12.
        /// </summary>
        new ORDERSERVERLib.VatCategory vat { [DispId(12)][return: MarshalAs(UnmanagedType.Interface)] get; [DispId(12)][param: In, MarshalAs(UnmanagedType.Interface)] set; }

        IUnit DefUnit { [DispId(44)][return: MarshalAs(UnmanagedType.Interface)] get; [DispId(44)][param: In, MarshalAs(UnmanagedType.Interface)] set; }

        bool isPACProd { [DispId(79)] get; [DispId(79)][param: In] set; }

        bool WeightUpProduct { [DispId(81)] get; [DispId(81)][param: In] set; }

    }
}
