/*
 * COM interop view of a delivery organization, matched by GUID through type equivalence;
 * GetOrdersWStateFrom returns material orders for a date range as a collection.
 */
using System;
using System.Runtime.InteropServices;
using ACCOUNTABILITYCLASSESLib;
using PRESISTENTCOMLib;
using ORDERSERVERLib;

namespace DeliveryLib
{
    [ComImport]
    [TypeIdentifier]
    [Guid("30A4DA2E-9FD4-4F2D-BC80-DE583004901E")]
    public interface IDeliveryOrganization : IOrganization, IParty, ISharePersistObj
    {
        [DispId(33)]
        [return: MarshalAs(UnmanagedType.Interface)]
        MaterialOrderCollection GetOrdersWStateFrom([In] DateTime fromDate, [In] DateTime toDate);
    }
}
