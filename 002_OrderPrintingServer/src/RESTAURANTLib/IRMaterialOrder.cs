/*
 * COM interop view of a restaurant material order. It adds item management, totals, state changes,
 * flags and links to a waiter, a price list and assistance on top of IMaterialOrder.
 * Order.TransferData sets IsInCashRegistry and waiterRecHisPerc, calls Update, assigns itsWaiter,
 * calls ChangeState and calls AddOrderItem.
 */
using System;
using System.Runtime.InteropServices;
using ACCOUNTABILITYCLASSESLib;
using DATACLASSESLib;
using ORDERSERVERLib;
using PRESISTENTCOMLib;
using UNITMEASURELib;

namespace RESTAURANTLib
{
    [ComImport, TypeIdentifier, Guid("6BC0919B-CC47-496E-A522-FB8B596BC443")]
    public interface IRMaterialOrder : IMaterialOrder, IOrder, ISharePersistObj
    {
        /// <summary>
        /// Redeclares the base Update, Refresh, Name and IntOID with the same DispIds, so calls
        /// made through this interface bind to these declarations.
        /// </summary>
        [DispId(3)][return: MarshalAs(UnmanagedType.Error)]
        int Update();
        
        [DispId(6)]
        void Refresh();

        string Name { [DispId(7)][return: MarshalAs(UnmanagedType.BStr)] get; [DispId(7)][param: In, MarshalAs(UnmanagedType.BStr)] set; }

        int IntOID { [DispId(8)] get; [DispId(8)][param: In] set; }

        /// <summary>
        /// Takes an ORDERSERVERLib.OrderItem interface; Order.TransferData passes each saved line
        /// item cast to that type.
        /// </summary>
        [DispId(10)]
        int AddOrderItem([In, MarshalAs(UnmanagedType.Interface)] ORDERSERVERLib.OrderItem The_OrderItem);

        [DispId(11)]
        int DeleteOrderItem([In, MarshalAs(UnmanagedType.Interface)] ORDERSERVERLib.OrderItem The_OrderItem);

        /// <summary>
        /// Returns the items as a one-based IPsetItemCol, which CollectionExtender.ToList can turn
        /// into a typed list.
        /// </summary>
        [DispId(12)][return: MarshalAs(UnmanagedType.Interface)]
        IPsetItemCol GetOrderItems();

        [DispId(13)]
        double GetTotalCost([In] int ReCalculate);

        [DispId(15)]
        double GetTotalVat();

        /// <summary>
        /// Takes an OrderState value; a canceled order passes OrderState.Canceled.
        /// </summary>
        [DispId(19)]
        void ChangeState([In] ORDERSERVERLib.OrderState newState);

        /// <summary>
        /// DateIn is marshalled as a VARIANT, while ordDate below is a plain DateTime.
        /// </summary>
        object DateIn { [DispId(21)][return: MarshalAs(UnmanagedType.Struct)] get; [DispId(21)][param: In, MarshalAs(UnmanagedType.Struct)] set; }

        int Invoiced { [DispId(22)] get; [DispId(22)][param: In] set; }
        
        double Total { [DispId(23)] get; [DispId(23)][param: In] set; }

        ORDERSERVERLib.OrderState theOrderState { [DispId(27)] get; [DispId(27)][param: In] set; }

        int tableNumber { [DispId(47)] get; [DispId(47)][param: In] set; }

        string thePDAName { [DispId(48)][return: MarshalAs(UnmanagedType.BStr)] get; [DispId(48)][param: In, MarshalAs(UnmanagedType.BStr)] set; }

        DateTime ordDate { [DispId(49)] get; [DispId(49)][param: In] set; }

        /// <summary>
        /// Order.TransferData sets this flag and waiterRecHisPerc to true before it calls Update.
        /// </summary>
        bool IsInCashRegistry { [DispId(51)] get; [DispId(51)][param: In] set; }

        bool waiterRecHisPerc { [DispId(52)] get; [DispId(52)][param: In] set; }

        bool NoCharge { [DispId(53)] get; [DispId(53)][param: In] set; }

        bool PrintReciept { [DispId(54)] get; [DispId(54)][param: In] set; }

        int CodeNumber { [DispId(55)] get; [DispId(55)][param: In] set; }

        bool ordercorrected { [DispId(57)] get; [DispId(57)][param: In] set; }

        bool Printord { [DispId(58)] get; [DispId(58)][param: In] set; }

        int NumOfWeightUpOrdItems { [DispId(59)] get; [DispId(59)][param: In] set; }

        int NumOfProdPlaces { [DispId(61)] get; [DispId(61)][param: In] set; }

        /// <summary>
        /// Each linked object is passed as a COM interface pointer; Order.TransferData fills
        /// itsWaiter from a waiter it looked up or created.
        /// </summary>
        RPriceList itsPriceList { [DispId(64)][return: MarshalAs(UnmanagedType.Interface)] get; [DispId(64)][param: In, MarshalAs(UnmanagedType.Interface)] set; }

        RWaiter itsWaiter { [DispId(65)][return: MarshalAs(UnmanagedType.Interface)] get; [DispId(65)][param: In, MarshalAs(UnmanagedType.Interface)] set; }

        RSingleAssistance theAssistance { [DispId(66)][return: MarshalAs(UnmanagedType.Interface)] get; [DispId(66)][param: In, MarshalAs(UnmanagedType.Interface)] set; }
    }
}
