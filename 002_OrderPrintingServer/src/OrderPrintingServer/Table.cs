/*
 * Holds one table's orders parsed from XML and writes them into the restaurant store as occupants
 * with completed or canceled orders. The constructor reads the table number and the orders of the
 * first TableOrders child, filling in a missing waiter on canceled orders. TransferData then
 * closes the table's current occupant, finds or creates one occupant per distinct occupancy date
 * and creates a new stored order under it for every parsed order.
 */
using System;
using System.Collections;

using System.Xml;

using ORDERSERVERLib;
using PRESISTENTCOMLib;
using RESTAURANTLib;

namespace OrderPrintingServer
{
    public class Table
    {
        public int TableNumber;
        /// <summary>
        /// Parsed orders in document order, filled by the constructor and read by TransferData.
        /// </summary>
        private ArrayList Orders = new ArrayList();

        public Table( XmlDocument xmlDocument )
        {
            string waiterName = null;
            // int.Parse throws when the root lacks a numeric TableNumber attribute.
            TableNumber = int.Parse( xmlDocument.DocumentElement.GetAttribute("TableNumber"));
            foreach(XmlNode tableOrders in xmlDocument.DocumentElement.ChildNodes)
            {
                if( tableOrders.Name == "TableOrders" )
                {
                    foreach( XmlNode orderXml in tableOrders.ChildNodes )
                    {
                        Order order = new Order( orderXml );
                        // Keeps the first non-null waiter seen; a canceled order with a blank
                        // waiter takes it, so an order by waiter A followed by a canceled one
                        // without a waiter both end up with A.
                        if (waiterName == null)
                        {
                            waiterName = order.Waiter;
                        }
                        if (order.Canceled)
                        {
                            // cancel order waiter not defined
                            if (order.Waiter == null || order.Waiter.Trim().Length == 0)
                            {
                                order.Waiter = waiterName;
                            }
                        }
                        Orders.Add( order );
                    }
                    // Only the first TableOrders child is read.
                    break;
                }
            }
        }

        public void TransferData(  IRTable RTable )
        {
            ROccupant lastOccupant = null;
            // delete any occupants and orders-independent of Database
            RTable.CloseCurrentOccupant();
           
            Hashtable OccDates = new Hashtable();
            foreach (Order order in Orders)
            {
                // OccDates collects the occupant of each date, found already stored or created here.
                if (!OccDates.Contains(order.OccupandDate))
                {
                    lastOccupant = null;
                    ROccupantCollection tableOccups = RTable.GetOccupants(order.OccupandDate, order.OccupandDate);
                    // Among the occupants returned for that date, the last one whose DateIn equals
                    // it exactly is reused.
                    for (short iter = 0; iter != tableOccups.Count; iter++)
                    {
                        if (order.OccupandDate == tableOccups.GetAt((short)(iter + 1)).OccupantDateIn)
                        {
                            lastOccupant = tableOccups.GetAt((short)(iter + 1));
                        }
                    }
                    if (lastOccupant == null)
                    {
                        lastOccupant = new ROccupant();
                        lastOccupant.OccupantDateIn = order.OccupandDate;
                        lastOccupant.OccupantDateOut = order.OccupandEndDate;
                        lastOccupant.Update();
                        RTable.AddOccupant(lastOccupant);
                    }
                    OccDates.Add(order.OccupandDate, lastOccupant);
                }
            }
            foreach (Order order in Orders)
            {
                lastOccupant = OccDates[order.OccupandDate] as ROccupant;
                if (lastOccupant != null)
                {
                    // The singleton assistance is looked up again for every order and supplies its
                    // code number.
                    IPersistentSet pSet = new RSingleAssistanceFactory() as IPersistentSet;
                    IRSingleAssistance assistance = pSet.StrSeek("WHERE SingletonObject=1").Item(1) as RSingleAssistance;
                    RMaterialOrder ordr = new RMaterialOrder();
                    lastOccupant.AddOrder(ordr);
                    ordr.DateIn = order.OccupandDate;
                    ordr.ordDate = order.OccupandDate;
                    // send the name of the occupant
                    ordr.Name = (RTable as ISharePersistObj).Name;
                    ordr.CodeNumber = assistance.GetOrderCodeNumber();
                    (ordr as ISharePersistObj).Name = "Τραπέζι  " + TableNumber;
                    ordr.tableNumber = TableNumber;
                    // The order is saved before its content is copied from the parsed order and
                    // before its final state is set.
                    ordr.Update();
                    order.TransferData(ordr);
                    {
                        ordr.theOrderState = OrderState.completed;
                        // Each transferred order ends completed unless the parsed order was
                        // canceled.
                        if (order.Canceled)
                        {
                            ordr.theOrderState = OrderState.Canceled;                        
                        }
                        ordr.Update();
                    }

                }
            }
        }
    }

}
