// Stand-in for the delivery classes of the business-object server (DeliveryLib): delivery orders,
// delivery clients and the delivery organization.
using System;
using System.Linq;
using ORDERSERVERLib;
using PRESISTENTCOMLib;
using RESTAURANTLib;

namespace DeliveryLib
{
    public class DeliveryOrder : RMaterialOrder
    {
        public int PriceListID
        {
            get { return itsPriceList == null ? 0 : itsPriceList.IntOID; }
        }
    }

    public class DClient : Client
    {
        public string Comment { get; set; }

        public string commentForClient { get; set; }

        public string clientComment { get; set; }

        public string floor { get; set; }

        public string bell { get; set; }

        public string Area { get; set; }
    }

    public class DeliveryOrganization : PersistObj, IDeliveryOrganization
    {
        /// <summary>
        /// The delivery orders that came in within the given dates.
        /// </summary>
        public MaterialOrderCollection GetOrdersWStateFrom(DateTime fromDate, DateTime toDate)
        {
            var orders = new MaterialOrderCollection();
            foreach (DeliveryOrder order in Store.All<DeliveryOrder>().Cast<DeliveryOrder>()
                .Where(order => order.DateIn is DateTime && (DateTime)order.DateIn >= fromDate && (DateTime)order.DateIn <= toDate))
            {
                orders.Add(order);
            }
            return orders;
        }
    }

    public class DeliveryOrderFactory : PersistentSet<DeliveryOrder>
    {
    }

    public class DClientFactory : PersistentSet<DClient>
    {
    }

    public class DeliveryOrganizationFactory : PersistentSet<DeliveryOrganization>
    {
    }
}
