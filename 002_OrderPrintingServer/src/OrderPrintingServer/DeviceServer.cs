/*
 * Turns order XML sent by handheld devices into stored restaurant orders and answers with the ids
 * a device needs for later edits. DispacthMessage finds today's order by its code or creates one,
 * replaces its items with the message's Product list through AddOrderItem, AddIngredients and
 * DefineOrdItemPrice, links the order to a delivery client and address or to a table and waiter,
 * then asks the printing service to print it. GetProdactionPlaceItems lists the day's orders still
 * in preparation as XML built by GetOrderOnPrepare. The static theAssistance must be assigned
 * before either entry point runs, because both read its DayStartsAt; the sales department and
 * printing service are created on first use and kept for later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using PRESISTENTCOMLib;
using RESTAURANTLib;
using ORDERSERVERLib;
using DeliveryLib;
using JOBSLib;

namespace OrderPrintingServer
{
    /// <summary>
    /// Apart from GetData, every member is static, so the loaded sales department, print manager
    /// and printing service are shared by all calls in the process.
    /// </summary>
    public class DeviceServer 
    {
        /// <summary>
        /// Supplies the business-day start that bounds every order query here and the code numbers
        /// of new orders. Nothing in this class assigns it, so it must be set before
        /// DispacthMessage or GetProdactionPlaceItems is called.
        /// </summary>
        public static RESTAURANTLib.RSingleAssistance theAssistance;
        /// <summary>
        /// Loaded on the first DispacthMessage call from the first item of the sales department
        /// set; each new order is added to it.
        /// </summary>
        private static SalesDepartment salesDepartment;
        /// <summary>
        /// Used by PrintOrder to print an order in total and to its production places.
        /// </summary>
        private static RESTAURANTLib.PrintManager thePrintManager = (PrintManager)new PrintManager();

        /// <summary>
        /// Backing field for OrderPrintingService; it stays null until that property is first read.
        /// </summary>
        private static IOrderPrintingService _OrderPrintingService;

        private static List<IJobActivator> Jobs = new List<IJobActivator>();


        /// <summary>
        /// Echoes the value, e.g. 5 gives "You entered: 5".
        /// </summary>
        public string GetData( int value )
        {
            return string.Format("You entered: {0}", value);
        }

        /// <summary>
        /// Creates the printing service on first read and returns that same instance afterwards;
        /// DispacthMessage prints every saved order through it.
        /// </summary>
        internal static IOrderPrintingService OrderPrintingService
        {
            get {
                if( _OrderPrintingService == null ) {
                    _OrderPrintingService = new OrderPrintingService();
                }
                return _OrderPrintingService ;
            }
        }


        /// <summary>
        /// Processes one device message and returns the response XML, or an empty string when the
        /// message ends with no item to add and none to remove. The root carries an optional
        /// IsDeliveryOrder attribute and PDAProperties, Order and, for delivery, Client children;
        /// each value sits in an attribute named like its element, e.g. &lt;OrderCode
        /// OrderCode="17"/&gt;. A missing required element raises a NullReferenceException, which
        /// the catch rethrows to the caller unchanged.
        /// </summary>
        static public string DispacthMessage( string xmlMessageString )
        {
            try {
                // the first time open  sales department
                if (salesDepartment == null) 
                {
                    // Item is 1-based here and in every collection read below, so Item(1) is the
                    // first sales department.
                    IPersistentSet pSet = new SalesDepartmentFactory() as IPersistentSet;
                    salesDepartment = pSet.GetPsetItemCol().Item(1) as SalesDepartment;
                }

                // 01. retrieve the message xml and parse it
                XmlDocument xmlDocument = new XmlDocument();
                // Malformed text throws here, before any order is read or changed.
                xmlDocument.LoadXml( xmlMessageString );
                {
                    // pda properties
                    XmlElement PDAProperties = (XmlElement)xmlDocument.DocumentElement.SelectSingleNode("PDAProperties");
                    XmlElement PDAName = (XmlElement)PDAProperties.SelectSingleNode("PDAName");
                    XmlElement OrderCode = (XmlElement)PDAProperties.SelectSingleNode("OrderCode");
                    XmlElement OrderOID = (XmlElement)PDAProperties.SelectSingleNode("OrderOID");
                    XmlElement TableNumber = (XmlElement)PDAProperties.SelectSingleNode("TableNumber");
                    // order
                    XmlElement Order = (XmlElement)xmlDocument.DocumentElement.SelectSingleNode("Order");
                    XmlElement PrintReceipt = (XmlElement)Order.SelectSingleNode("PrintReceipt");
                    XmlElement PrintOrder = (XmlElement)Order.SelectSingleNode("PrintOrder");
                    XmlElement ChargeOrder = (XmlElement)Order.SelectSingleNode("ChargeOrder");

                    // A missing or blank IsDeliveryOrder attribute means a delivery order;
                    // otherwise bool.Parse accepts only "True" or "False" in any casing and throws
                    // on values such as "1".
                    bool isDeliveryOrder = true;
                    if (!string.IsNullOrWhiteSpace(xmlDocument.DocumentElement.GetAttribute("IsDeliveryOrder")))
                    {
                        isDeliveryOrder = bool.Parse(xmlDocument.DocumentElement.GetAttribute("IsDeliveryOrder"));
                    }
                    string _PDAName = PDAName.GetAttribute("PDAName");
                    int orderCode = 0;
                    // A missing or non-numeric code leaves 0, which skips the search and starts a
                    // new order.
                    int.TryParse(OrderCode.GetAttribute("OrderCode"), out orderCode);
                    
                    // 02.find the order
                    IRMaterialOrder theOrdersCollection = null;
                    if (orderCode != 0)
                    {
                        IPersistentSet pSet = new RMaterialOrderFactory() as IPersistentSet;
                        // The search covers one business day from DayStartsAt, so the same code
                        // used on another day is not matched.
                        DateTime timeFrom = theAssistance.DayStartsAt;
                        DateTime timeTo = theAssistance.DayStartsAt + TimeSpan.FromDays(1);

                        // Dates are written as #MM/dd/yyyy HH:mm# literals in invariant form; code
                        // 17 gives "WHERE CodeNumber = '17' AND (DateIn>=#...#) AND
                        // (DateIn<=#...#)", and the first match, if it is an RMaterialOrder,
                        // becomes the order.
                        theOrdersCollection = pSet.StrSeek( string.Format("WHERE CodeNumber = '{2}'  AND (DateIn>=#{0}#) AND (DateIn<=#{1}#)",
                            timeFrom.ToString("MM/dd/yyyy HH:mm", CultureInfo.InvariantCulture), timeTo.ToString("MM/dd/yyyy HH:mm", CultureInfo.InvariantCulture),orderCode)).Item(1) as RMaterialOrder;
                    }

                    // True when the order is created in this call; it decides below whether the
                    // order is marked as corrected.
                    bool newOrderCollection = false;
                    // if order was not found so far
                    if (theOrdersCollection == null) 
                    {
                        newOrderCollection = true;
                        // 03. create new order
                        if (isDeliveryOrder)
                        {
                            theOrdersCollection = new DeliveryOrder();
                        }
                        else
                        {
                            theOrdersCollection = new RMaterialOrder();
                        }
                        // The code number is taken from theAssistance, which is updated straight
                        // away, before the new order itself is saved.
                        theOrdersCollection.CodeNumber = theAssistance.GetOrderCodeNumber();
                        theAssistance.Update();
                        theOrdersCollection.ordDate = DateTime.Now;
                        theOrdersCollection.DateIn = DateTime.Now;
                        // The order is saved before its state changes to preparing and before the
                        // sales department receives it.
                        theOrdersCollection.Update();
                        theOrdersCollection.ChangeState(OrderState.preparing);
                        salesDepartment.AddOrder(theOrdersCollection as ORDERSERVERLib.Order);

                        // set the PriceList 
                        // use PriceType
                        try
                        {
                            // Any failure in the lookup, such as a missing PriceList element, is
                            // swallowed and leaves itsPriceList as it was; a name with no match
                            // sets it to null.
                            theOrdersCollection.itsPriceList = GetPriceList(Order);
                        }
                        catch (Exception)
                        {
                        }
                      
                        int tableNumber = 0;
                        // The table number comes from Order/TableNumber, not from PDAProperties;
                        // an unparsable value gives table 0, while a missing element throws.
                        int.TryParse(((XmlElement)Order.SelectSingleNode("TableNumber")).GetAttribute("TableNumber"), out tableNumber);
                        newOrderCollection = true;
                        theOrdersCollection.tableNumber = tableNumber;
                    }
                    // Set on every call, so an existing order takes the name of the device that
                    // sent the latest change.
                    theOrdersCollection.thePDAName = ((XmlElement)xmlDocument.DocumentElement.SelectSingleNode("PDAProperties").SelectSingleNode("PDAName")).GetAttribute("PDAName");
                    // Only the exact text "1" turns a flag on; any other value, including a
                    // missing attribute, turns it off.
                    if (PrintReceipt.GetAttribute("PrintReceipt") == "1")
                    {
                        theOrdersCollection.PrintReciept = true;
                    }
                    else
                    {
                        theOrdersCollection.PrintReciept = false;
                    }
                    if (PrintOrder.GetAttribute("PrintOrder") == "1")
                    {
                        theOrdersCollection.Printord = true;
                    }
                    else
                    {
                        theOrdersCollection.Printord = false;
                    }
                    // ChargeOrder is inverted: "1" means charge, so NoCharge becomes false, and
                    // any other value marks the order as not charged.
                    if (ChargeOrder.GetAttribute("ChargeOrder") == "1")
                    {
                        theOrdersCollection.NoCharge = false;
                    }
                    else
                    {
                        theOrdersCollection.NoCharge = true;
                    }
                    theOrdersCollection.Update();
                    {
 
                        List<string> itemIDsFromPOD = new List<string>();
                        // Holds the order's current items keyed by their IntOID text; AddOrderItem
                        // removes each one the message mentions, so whatever remains after the
                        // loop is deleted.
                        Dictionary<string, RMaterialOrderItem> theExistingOrderItems = new Dictionary<string,RMaterialOrderItem>();

                        IPsetItemCol theOrderItems = theOrdersCollection.GetOrderItems();
                        int theOrderItemsCount = theOrderItems.Count();
                        int iter = 0;
                        // fill in the dictionary
                        for (; iter != theOrderItemsCount; iter++)
                        {
                            // Collection positions are 1-based, so item iter+1 is read for iter
                            // from 0 to Count-1.
                            theExistingOrderItems[ theOrderItems.Item(iter + 1).IntOID.ToString() ] = theOrderItems.Item(iter + 1) as RMaterialOrderItem;
                        }

                        // empty order ignore
                        bool anyElementPresentInPODOrder = false;
                        // 04. Iterate over the order products
                        foreach (XmlElement orderItemElement in Order.ChildNodes)
                        {
                            // 05. if it is a Product
                            anyElementPresentInPODOrder = anyElementPresentInPODOrder | AddOrderItem(theOrdersCollection, orderItemElement, theExistingOrderItems);
                            // The non-short-circuit | above makes AddOrderItem run for every
                            // child; with || the children after the first new item would be
                            // skipped. Each child must be an element, since foreach casts every
                            // node to XmlElement. The itemID attribute is read after AddOrderItem,
                            // so it holds the new OID for created items and the sent value for
                            // others.
                            if (!string.IsNullOrEmpty(orderItemElement.GetAttribute("itemID")))
                            {
                                itemIDsFromPOD.Add(orderItemElement.GetAttribute("itemID"));
                            }
                        }

                        // empty order just exit
                        if ( !anyElementPresentInPODOrder && theExistingOrderItems.Count == 0)
                        {
                            // Reached when no Product was new and every existing item was
                            // mentioned again, e.g. a new order without Product children or a
                            // resend of an unchanged order; an order created above stays saved.
                            return "";
                        }

                        if (!newOrderCollection)
                        {
                            // Only an order found by code is marked corrected, and this flag also
                            // keeps it out of the table and waiter setup below.
                            theOrdersCollection.ordercorrected = true;
                            theOrdersCollection.Update();
                        }
                        theOrderItems = theOrdersCollection.GetOrderItems();
                        theOrderItemsCount = theOrderItems.Count();
                        iter = 0;
                        // deleting residual order items
                        foreach (RMaterialOrderItem theOrderItem in theExistingOrderItems.Values)
                        {
                            // Items the message did not mention are deleted, so a message must
                            // list every item that should remain, each with its itemID child.
                            theOrdersCollection.DeleteOrderItem(theOrderItem as ORDERSERVERLib.OrderItem);
                        }
                        theOrdersCollection.Refresh();
                        // The total is recomputed after the deletions and the refresh, so it
                        // covers only the remaining items.
                        theOrdersCollection.GetTotalCost(1);
                        RTable theResTable = null;
                        if (theResTable == null)
                        {
                            string strFormat = "WHERE resNumber=";

                            strFormat += string.Format("{0}", theOrdersCollection.tableNumber);

                            IPersistentSet pSet = new RTableFactory() as IPersistentSet;
                            // The table is found by resNumber equal to the order's table number,
                            // e.g. "WHERE resNumber=12"; when found, it is saved again.
                            theResTable = pSet.StrSeek(strFormat).Item(1) as RTable;
                            ISharePersistObj shareObject = theResTable as ISharePersistObj;
                            if (shareObject != null)
                            {
                                shareObject.Update();
                            }
                        }

                        // in case of delivery order 
                        // get address of client in order  
                        // in case of table order 
                        // get the waiter
                        if (isDeliveryOrder)
                        {
                            theOrdersCollection.GetOrderItems().Count();
                            theOrdersCollection.theAssistance = theAssistance;
                            DeliveryOrder theDeliveryOrder = theOrdersCollection as DeliveryOrder;
                            // 05. search for the client
                            DClient client = null;
                            // 05a.if clientOID is -1 must create a new one
                            XmlElement clientElement = xmlDocument.DocumentElement.SelectSingleNode("Client") as XmlElement;
                            string theClientOID = clientElement.GetAttribute("ClientObjectID");
                            long clientOID;
                            // A blank or non-numeric ClientObjectID, or one that matches no
                            // client, leads to a new client; the text is trimmed before parsing.
                            if (!string.IsNullOrWhiteSpace(theClientOID) && long.TryParse(theClientOID.Trim(), out clientOID))
                            {
                                IPersistentSet theDClients = new DClientFactory() as IPersistentSet;
                                string strSeek = "WHERE IntOID = " + clientOID.ToString(CultureInfo.InvariantCulture);
                                List<DClient> clients = theDClients.StrSeek(strSeek).ToList<DClient>();
                                if (clients.Count > 0)
                                {
                                    client = clients[0];
                                }
                            }
                            // 05b. if client is null create a new client
                            if (client == null)
                            {
                                client = new DClient();
                            }
                            // 05c.  update the client properties

                            client.Name = clientElement.GetAttribute("ClientName");
                            // Every client field is overwritten from the message; GetAttribute
                            // returns an empty string for a missing attribute, so omitted values
                            // blank the stored ones.
                            client.tel_1 = clientElement.GetAttribute("ClientTelephone");
                            client.Comment = clientElement.GetAttribute("CommentsForOrder");
                            client.commentForClient = clientElement.GetAttribute("CommentsForClient");
                            client.clientComment = clientElement.GetAttribute("ClientComments");
                            client.floor = clientElement.GetAttribute("ClientFloor");
                            client.bell = clientElement.GetAttribute("ClientBell");
                            client.Area = clientElement.GetAttribute("Area");

                            // 06. search for the address 
                            ORDERSERVERLib.Address deliveryAddress = null;
                            // The client is saved before its addresses are read and before a new
                            // address is attached.
                            client.Update();
                            // Picks the last address with HeadQuarter 1, or the first address when
                            // none has it: with HeadQuarter values 0, 1, 0 the second wins, with
                            // 1, 1 the second wins, with 0, 0 the first.
                            foreach (ORDERSERVERLib.Address adr in client.GetAddress().ToList<ORDERSERVERLib.Address>())
                            {
                                if (deliveryAddress == null)
                                {
                                    deliveryAddress = adr;
                                }
                                if (adr.HeadQuarter == 1)
                                {
                                    deliveryAddress = adr;
                                }
                            }
                            if (deliveryAddress == null)
                            {
                                deliveryAddress = new ORDERSERVERLib.Address();
                                client.AddAddress(deliveryAddress);
                            }
                            // The chosen or new address becomes the headquarters and takes the
                            // street, number, area and postal code from the message.
                            deliveryAddress.HeadQuarter = 1;
                            client.AddressName = clientElement.GetAttribute("Address");
                            deliveryAddress.Area = clientElement.GetAttribute("Area");
                            deliveryAddress.StreetNum = clientElement.GetAttribute("StreetNumber");
                            deliveryAddress.Name = clientElement.GetAttribute("Street");
                            deliveryAddress.Area = clientElement.GetAttribute("Area");
                            deliveryAddress.Pc = clientElement.GetAttribute("PostalCode");
                            deliveryAddress.Update();
                            // 08. add the deliveryorder too the address
                            client.AddOrder(theDeliveryOrder as ORDERSERVERLib.Order);
                        }
                        else
                        {
                            // render them for the table
                            RWaiter waiterForCollection = null;
                            // Runs only for orders created in this call, since found orders were
                            // marked corrected above; theResTable must have been found here, or
                            // reading resNumber throws.
                            if (!theOrdersCollection.ordercorrected)
                            {
                                // The name is the resource label, a space and the table number,
                                // e.g. label plus " 12".
                                theOrdersCollection.Name = Properties.Resources.TableLabel + " " + theResTable.resNumber.ToString();
                                theResTable.AddOrder(theOrdersCollection as RMaterialOrder);
                                string thePDAName = theOrdersCollection.thePDAName;
                                // if this is a waiter for whom pda has been assigned 
                                {
                                    string filter = "WHERE Name=";
                                    string str1 = "'";
                                    // Single quotes are doubled for the query, so a device name
                                    // X'Y searches for 'X''Y'.
                                    str1 += theOrdersCollection.thePDAName.Replace("'", "''");
                                    str1 += "'";
                                    filter += str1;
                                    IPersistentSet pSet = new RWaiterFactory() as IPersistentSet;
                                    waiterForCollection = pSet.StrSeek(filter).Item(1) as RWaiter;
                                }
                                // nobody otherwise
                                if (theOrdersCollection.itsWaiter == null)
                                {
                                    // The order keeps any waiter it already has; otherwise a
                                    // waiter named like the device is used, else one is created
                                    // from the trimmed device name, else a shared waiter with the
                                    // fixed name below is found or created.
                                    if (waiterForCollection != null)
                                    {
                                        theOrdersCollection.itsWaiter = waiterForCollection;
                                    }
                                    else
                                    {
                                        // regard the name as the wWaiter name
                                        // search for a waiter with the given name
                                        string theWaiterPDAName = thePDAName; theWaiterPDAName = theWaiterPDAName.Trim();
                                        if (theWaiterPDAName.Length > 0)
                                        {
                                            waiterForCollection = new RWaiter();
                                            (waiterForCollection as ISharePersistObj).Name = theWaiterPDAName;
                                            (waiterForCollection as ISharePersistObj).Update();
                                            theOrdersCollection.itsWaiter = waiterForCollection;
                                        }
                                        else
                                        {
                                            IPersistentSet pSetX = new RWaiterFactory() as IPersistentSet;
                                            IPsetItemCol pcol = pSetX.GetPsetItemCol();
                                            long count = pcol.Count();
                                            // Scans every waiter for the fixed name;
                                            // waiterForCollection is reset on each pass, so it is
                                            // non-null after the loop only on a match.
                                            for (int i = 0; i < count; i++)
                                            {
                                                waiterForCollection = pcol.Item(i + 1) as RWaiter;
                                                if ((waiterForCollection as ISharePersistObj).Name == "******************")
                                                {
                                                    break;
                                                }
                                                waiterForCollection = null;
                                            }
                                            if (waiterForCollection == null)
                                            {
                                                waiterForCollection = new RWaiter();
                                                (waiterForCollection as ISharePersistObj).Name = "******************";
                                                // Here the trimmed device name is empty, so only a
                                                // whitespace-only name replaces the fixed one, e.g.
                                                // "  " gives a waiter named "  ".
                                                if (thePDAName.Length > 0)
                                                {
                                                    (waiterForCollection as ISharePersistObj).Name = thePDAName;
                                                }
                                                (waiterForCollection as ISharePersistObj).Update();
                                                theOrdersCollection.itsWaiter = waiterForCollection;
                                            }
                                            else
                                            {
                                                theOrdersCollection.itsWaiter = waiterForCollection;
                                            }

                                        }
                                    }
                                }
                                // prepare the member functions so that value is not null
                                theOrdersCollection.GetOrderItems().Count();
                                theOrdersCollection.theAssistance = theAssistance;
                            }
                        }


                        //03.Order Printings

                        //03a. print order from all production places
                        XmlDocument xmlDoc = new XmlDocument();
                        // The print request carries the order's IntOID in its OrderCode attribute,
                        // e.g. <main><Order OrderCode="905"></Order></main>, unlike the response
                        // below, which sends CodeNumber there.
                        xmlDoc.LoadXml("<main><Order></Order></main>");
                        (xmlDoc.DocumentElement.SelectSingleNode("Order") as XmlElement).SetAttribute("OrderCode", theOrdersCollection.IntOID.ToString());
                        
                        // here printing of the order
                        OrderPrintingService.PrintOrder(xmlDoc.OuterXml);

                        // return the order OID and OrderItem OIDs

                        XmlDocument xmlResponse = new XmlDocument();
                        // Code 17, OID 905 and item ids 31 and 32 give <main><Order OrderCode="17"
                        // OrderOID="905"><itemID>31</itemID><itemID>32</itemID></Order></main>.
                        xmlResponse.LoadXml("<main><Order></Order></main>");
                        (xmlResponse.DocumentElement.FirstChild as XmlElement).SetAttribute("OrderCode", theOrdersCollection.CodeNumber.ToString());
                        (xmlResponse.DocumentElement.FirstChild as XmlElement).SetAttribute("OrderOID", theOrdersCollection.IntOID.ToString());

                        foreach (string itemID in itemIDsFromPOD)
                        {
                            XmlElement itemIDElement = xmlResponse.CreateElement("itemID");
                            itemIDElement.InnerText = itemID;

                            (xmlResponse.DocumentElement.FirstChild as XmlElement).AppendChild(itemIDElement);
                        }

                        return xmlResponse.OuterXml;
                    }
                }

            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the first stored price list whose Name equals the PriceList attribute of
        /// Order/PriceList, or null when none matches; a missing PriceList element throws, which
        /// DispacthMessage ignores.
        /// </summary>
        static private RPriceList GetPriceList(XmlElement OrderElement)
        {
            RPriceList priceList = null;
            XmlElement PriceListElement = (XmlElement)OrderElement.SelectSingleNode("PriceList");
            IPersistentSet dataBase = new RPriceListFactory() as IPersistentSet;
            IPsetItemCol pcoll = dataBase.GetPsetItemCol();
            for (int i = 0; i != pcoll.Count(); i++)
            {
                priceList = pcoll.Item(i + 1) as RPriceList;
                if (priceList.Name == PriceListElement.GetAttribute("PriceList"))
                {
                    break;
                }
                priceList = null;
                continue;
            }
            return priceList;
        }

        /// <summary>
        /// Recomputes the order's total, prints it in total to theAssistance.ordersPrinter and then
        /// to its production places; any exception is swallowed, so a printing failure does not
        /// reach the caller.
        /// </summary>
        static private void PrintOrder(RMaterialOrder order)
        {
            try
            {
                // PrintToProductionPlaces takes a set of orders, so the single order is wrapped in
                // one.
                ObjectSet theOrders = new ObjectSet();
                theOrders.Add(order);
                order.GetTotalCost(1);

                // ok then print the order
                thePrintManager.PrintOrderInTotal(order, 0, theAssistance.ordersPrinter, "");
                thePrintManager.PrintToProductionPlaces(theOrders, "");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Turns one Order child into a new stored item and returns true, or returns false when the
        /// child is not a Product or names an existing item. A Product whose itemID matches a
        /// current item only takes that item off the deletion list, leaving its quantity, price and
        /// ingredients unchanged.
        /// </summary>
        static private bool AddOrderItem(IRMaterialOrder order, XmlElement orderItemElement, Dictionary<string, RMaterialOrderItem> theExistingOrderItems)
        {
            List<RProductionPlace> theProductionPlaces = new List<RProductionPlace>();
            if (orderItemElement.Name == "Product")
            {
                if (orderItemElement.SelectSingleNode("itemID") != null)
                {
                    string itemOID = (orderItemElement.SelectSingleNode("itemID") as XmlElement).GetAttribute("itemID");
                    // The match uses the itemID child element, while DispacthMessage collects the
                    // itemID attribute of the Product itself.
                    if ( !string.IsNullOrEmpty( itemOID ) && theExistingOrderItems.ContainsKey(itemOID))
                    {
                        theExistingOrderItems.Remove(itemOID);
                        return false;
                    }
                }

                string productCode = orderItemElement.GetAttribute("UID");
                // The product is found by Code equal to the UID attribute, with quotes doubled; it
                // must exist, since orderItem is dereferenced right after the lookup.
                string strFormat = string.Format("WHERE Code='{0}'", productCode.Replace("'", "''"));
                Type productFactory = Type.GetTypeFromCLSID(new Guid("C39A8628-B920-4B0F-8A03-149EF20A07D6"));
                IPersistentSet productAccessor = new RMaterialProductFactory() as IPersistentSet;
                IRMaterialProduct orderItem = productAccessor.StrSeek(strFormat).Item(1) as RMaterialProduct;
                if (orderItem.WeightUpProduct)
                {
                    // Counts the order's weight-based items.
                    order.NumOfWeightUpOrdItems += 1;
                }
                RMaterialOrderItem aRMaterialOrderItem = (RMaterialOrderItem)new RMaterialOrderItem();
                // true.ToString() is "True", so only that exact casing marks the receipt as
                // printed; "true" or "1" do not.
                if (orderItemElement.GetAttribute("ReceiptPrinted") == true.ToString())
                {
                    aRMaterialOrderItem.ReceiptPrinted = true;
                }
                aRMaterialOrderItem.Name = (orderItem as ISharePersistObj).Name;
                aRMaterialOrderItem.MoveDate = DateTime.Now;
                aRMaterialOrderItem.StockInform = -1;
                aRMaterialOrderItem.CashierSection = orderItem.vat.CashierSection;
                aRMaterialOrderItem.WeightUpOrdItem = orderItem.WeightUpProduct;
                (aRMaterialOrderItem as MaterialOrderItem).DataSrteam = orderItemElement.GetAttribute("OrderItemUID");
                // The item is saved before it is linked to its sale product.
                aRMaterialOrderItem.Update();
                aRMaterialOrderItem.PutSaleProduct(orderItem as SaleProduct);

                // Get Quantity From the Proper element
                XmlElement quantityElement = (XmlElement)orderItemElement.SelectSingleNode("Quantity");
                string quantityValue = quantityElement.GetAttribute("Quantity");
                // A missing or bad Quantity gives an amount of 1.
                double quantktyElementValue;
                // double.TryParse reads with the current culture, so "1.5" and "1,5" can give
                // different amounts; a missing Quantity element throws before this point.
                if (!double.TryParse(quantityValue, out quantktyElementValue))
                {
                    quantktyElementValue = 1;
                }
                aRMaterialOrderItem.Amount = quantktyElementValue;

                RProductionPlace productionPlace = aRMaterialOrderItem.GetProductionPlace();
                // theProductionPlaces starts empty on every call, so this test always passes and
                // NumOfProdPlaces grows by one for each new item.
                if (!theProductionPlaces.Contains(productionPlace))
                {
                    theProductionPlaces.Add(productionPlace);
                    order.NumOfProdPlaces += 1;
                }
                
                // insert the ingredients
                AddIngredients(orderItemElement, aRMaterialOrderItem);
                // The item joins the order before it is priced, since DefineOrdItemPrice reads the
                // order's price list through the item's RoleBObj; the new IntOID is then written
                // back as the element's itemID attribute.
                aRMaterialOrderItem.HasChange(null);

                // add the order item to the order
                order.AddOrderItem(aRMaterialOrderItem as ORDERSERVERLib.OrderItem);
                // set the price to the order
                DefineOrdItemPrice(aRMaterialOrderItem);
                // 11. set return back the OID of the OrderItem
                orderItemElement.SetAttribute("itemID", aRMaterialOrderItem.IntOID.ToString());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds one ingredient record for each Product child of the item element, with price and
        /// quantity zero, the name taken from the name child's name attribute, and QuantityCode and
        /// InReceipt read as integers that default to 0 when unparsable. The name, QuantityCode and
        /// InReceipt elements must all exist, or the loop throws. The item is saved after each
        /// addition.
        /// </summary>
        static private void AddIngredients(XmlElement orderItemElement, RMaterialOrderItem a_RMatOrdItem)
        {
            // SelectNodes("Product") returns only direct Product children, so deeper nesting is
            // not read.
            foreach (XmlElement ingredientElement in orderItemElement.SelectNodes("Product"))
            {
                RIngredAccompProd theIngredAccompProd = new RIngredAccompProd();
                theIngredAccompProd.price = (double)0;
                theIngredAccompProd.Quant = (double)0;
                theIngredAccompProd.Name = (ingredientElement.SelectSingleNode("name") as XmlElement).GetAttribute("name");

                XmlElement QuantityCodeElement = (XmlElement)ingredientElement.SelectSingleNode("QuantityCode");
                int QuantityCode = 0;
                int.TryParse(QuantityCodeElement.GetAttribute("QuantityCode"), out QuantityCode);
                XmlElement InReceiptElement = (XmlElement)ingredientElement.SelectSingleNode("InReceipt");
                int InReceiptCode = 0;
                int.TryParse(InReceiptElement.GetAttribute("InReceipt"), out InReceiptCode);

                theIngredAccompProd.QuantCode = QuantityCode;
                theIngredAccompProd.CheckInSelection = InReceiptCode;

                a_RMatOrdItem.AddIngredAccomp(theIngredAccompProd);
                a_RMatOrdItem.Update();

            }
        }

        /// <summary>
        /// Sets the price from the order's price list, or from the product when the order has none,
        /// stores the VAT percent (0 without a category), then adds the prices of ingredients whose
        /// HasChange is non-zero. The sum replaces the price only if it exceeds the price held on
        /// entry: base 5.00 with changed extras 0.50 and 1.00 gives 6.50, kept over an entry price
        /// of 0; over 7.00 it loses and the base 5.00 stays.
        /// </summary>
        static private void DefineOrdItemPrice(RMaterialOrderItem an_OrdItem)
        {
            double thePriceFromPDA = an_OrdItem.Price;
            // set the item's price
            if ((an_OrdItem.RoleBObj as RMaterialOrder).itsPriceList != null)
            {
                IPriceList p = (IPriceList)(an_OrdItem.RoleBObj as RMaterialOrder).itsPriceList;
                an_OrdItem.Price = p.GetPriceFor(an_OrdItem.RoleAObj as SaleProduct, 0).Price;
            }
            else
            {
                an_OrdItem.Price = (an_OrdItem.RoleAObj as SaleProduct).Price;
            }

            VatCategory vatCateg = an_OrdItem.GetSaleProduct().vat;
            double vatCategPerc = 0;
            if (vatCateg == null)
            {
                vatCategPerc = 0;
            }
            else
            {
                vatCategPerc = vatCateg.VatPerc;
            }
            an_OrdItem.vat = vatCategPerc;

            an_OrdItem.Update();
            double theCompulsoryRecalclatedPrice = an_OrdItem.Price;
            IRMaterialOrder theOrder = an_OrdItem.RoleBObj as RMaterialOrder;
            RIngredAccompProdColl theCol = an_OrdItem.GetIngredAccompColl();
            long _gcount = theCol.Count;
            string theProductName = an_OrdItem.Name;
            // allocate and create the iterator
            for (long iter = 0; iter != _gcount; iter++)
            {
                // Ingredient positions are 1-based.
                RIngredAccompProd theObj = theCol.GetAt((short)(iter + 1));
                if (theObj.HasChange != 0)
                {
                    // must increase the pricec compulsory
                    theCompulsoryRecalclatedPrice += theObj.price;
                }
            }
            // force recalculated price
            if (theCompulsoryRecalclatedPrice > thePriceFromPDA ) 
            {
                an_OrdItem.Price = theCompulsoryRecalclatedPrice;
            }

            an_OrdItem.Update();
        }

        internal static string GetProdactionPlaceItems(string deviceID)
        {
            // Selects orders of the current business day still in the preparing state; the dates
            // use the default format of culture 1033 (en-US) inside # delimiters.
            string filter = string.Format("WHERE (DateIn>=#{0}#) AND (DateIn<=#{1}#) AND (theOrderState = {2})", 
                theAssistance.DayStartsAt.ToString(CultureInfo.GetCultureInfo(1033)),  (theAssistance.DayStartsAt + TimeSpan.FromDays(1)).ToString(CultureInfo.GetCultureInfo(1033)), ((int)OrderState.preparing).ToString());
            IPersistentSet orders = new RMaterialOrderFactory() as IPersistentSet;
            // Each matching order becomes one Order child of Main, e.g. <Main><Order
            // OrderCode="17"><TableNumber TableNumber="12"
            // /><Product>...</Product></Order></Main>.
            XDocument returnFileMessage = XDocument.Parse("<Main/>");
            orders.StrSeek(filter);
            foreach (RMaterialOrder order in orders.StrSeek(filter).ToList<RMaterialOrder>() )
            {
                   XElement xElementOrder = GetOrderOnPrepare(order);
                   if (xElementOrder != null)
                   {
                       returnFileMessage.Root.Add(xElementOrder);
                   }
            }
            return returnFileMessage.ToString();
        }

        /// <summary>
        /// The order in preparation as the devices' order XML names it: its code and table, and
        /// each item's name, quantity and item id.
        /// </summary>
        static private XElement GetOrderOnPrepare(RMaterialOrder order)
        {
            XElement orderElement = new XElement("Order", new XAttribute("OrderCode", order.CodeNumber),
                new XElement("TableNumber", new XAttribute("TableNumber", order.tableNumber)));
            foreach (RMaterialOrderItem item in order.GetOrderItems().ToList<RMaterialOrderItem>())
            {
                // Unlike incoming messages, the item name is element text rather than a name
                // attribute; LINQ to XML writes Amount in invariant form, e.g. 1.5 as "1.5".
                orderElement.Add(new XElement("Product", new XElement("name", item.Name),
                    new XElement("Quantity", new XAttribute("Quantity", item.Amount)),
                    new XElement("itemID", new XAttribute("itemID", item.IntOID))));
            }
            return orderElement;
        }
    }
}
