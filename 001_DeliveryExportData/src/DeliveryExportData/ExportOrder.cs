/*
 * A COM-visible dialog that the host shows with a delivery order. It turns the order, its items,
 * changed ingredients and client into XML and sends that XML to a remote order printing service.
 * It erases the order locally only once the send has returned. The service client is built on
 * first use from a host name kept in the registry, then cached in a static field. On any failure
 * the error is shown, and the XML, if it was built, is written to Order.xml in the common
 * application data folder.
 */
using System;
using Microsoft.Win32;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

namespace DeliveryExportData
{
    /// <seealso cref="UIACTIVEXLib.IDialog" />
    [ComVisible(true)]
    [Guid("B3CE8F4B-A304-4B13-A753-C0C7BE9162FD")]
    public class ExportOrder : UIACTIVEXLib.IDialog
    {

        /// <summary>
        /// Gets or sets the caption.
        /// </summary>
        /// <value>The caption.</value>
        public string Caption
        {
            get
            {
                // The getter always returns an empty caption, and the setter ignores what it is
                // given.
                return "";
            }
            set
            {
            }
        }


        /// <summary>
        /// Views the specified object.
        /// </summary>
        /// <param name="Object">The object.</param>
        /// <param name="ParentWindow">The parent window.</param>
        /// <param name="ViewInFrame">The view in frame.</param>
        public int View(object Object, int ParentWindow, int ViewInFrame)
        {
            // Does nothing and reports 0; only the modal path does any export.
            return 0;
        }

        /// <summary>
        /// Views the modal.
        /// </summary>
        /// <param name="Object">The object.</param>
        public int ViewModal(object Object)
        {
            // Declared outside the try so the catch can still save the XML. It stays null if the
            // failure happens before GetDeliveryOrderXML returns.
            string DOrder = null;
            try
            {
                // The as-cast gives null for any other object type. The Name read on the next line
                // then throws, and control lands in the catch with nothing to save.
                var theLastOrder = (Object as DeliveryLib.DeliveryOrder);
                var delOrderNum = theLastOrder.Name;
                DOrder = GetDeliveryOrderXML(theLastOrder, "");

                // The send comes before EraseOrder, so an order whose send throws is never erased.
                OrderPrintingService.SendMessage(DOrder);

                var docOrderManager = new DELIVERYUILib.DOrderUIManager();
                docOrderManager.EraseOrder(theLastOrder);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                // sending failed - save the order to an XML file instead
                try
                {
                    XmlDocument doc = new XmlDocument();
                    // With DOrder still null, LoadXml throws, and the empty catch swallows it, so
                    // no file is written.
                    doc.LoadXml(DOrder);
                    // The file name is fixed, so each failed export overwrites the one saved
                    // before it.
                    doc.Save(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Order.xml");
                }
                catch
                { }
            }
            // Returns 0 whether the export succeeded or failed.
            return 0;
        }

        /// <summary>
        /// Holds the client created on the first read of OrderPrintingService; every later read
        /// returns this same instance.
        /// </summary>
        private static ElveZa.IOrderPrintingService _OrderPrintingService;
        public static ElveZa.IOrderPrintingService OrderPrintingService
        {
            // Each read rebuilds the bindings and rereads the registry, but these values only take
            // effect on the read that creates the client.
            get
            {
                CustomBinding mybinding = new CustomBinding();
                mybinding.SendTimeout = TimeSpan.FromSeconds(120);
                mybinding.ReceiveTimeout = TimeSpan.FromSeconds(120);

                // This custom binding is never passed to the client; the client uses httpBinding
                // with the same timeouts.
                mybinding.Elements.Add(new BinaryMessageEncodingBindingElement());
                BasicHttpBinding httpBinding = new BasicHttpBinding();
                httpBinding.SendTimeout = mybinding.SendTimeout;
                httpBinding.ReceiveTimeout = mybinding.ReceiveTimeout;
                // Replies larger than 13107200 bytes are rejected.
                httpBinding.MaxReceivedMessageSize = 13107200;

                // If the key does not exist, OpenSubKey returns null and the GetValue call throws.
                RegistryKey keyCU = Registry.CurrentUser.OpenSubKey("Software\\ZaldavexSoftware\\Commerce\\Delivery");
                var delServer = keyCU.GetValue("DeliveryServer") as string;
                EndpointAddress myEndpoint = new EndpointAddress(string.Format("http://{0}:8001/OrderPrintingService", delServer));
                // Once a client exists, a changed DeliveryServer value is not picked up until the
                // process restarts.
                if (_OrderPrintingService == null)
                {
                    _OrderPrintingService = new ElveZa.OrderPrintingServiceClient(httpBinding,
                               myEndpoint);
                }

                return _OrderPrintingService;
            }
        }

        /// <summary>
        /// Gets the delivery order XML.
        /// </summary>
        /// <param name="theLastOrder">The last order.</param>
        /// <param name="PDAName">Name of the PDA.</param>
        private string GetDeliveryOrderXML(DeliveryLib.DeliveryOrder theLastOrder, string PDAName)
        {
            var proxyPriceLisfFactory =
        new RESTAURANTLib.RPriceListFactory();
            var allPriceLists = (object)proxyPriceLisfFactory as PRESISTENTCOMLib.IPersistentSet;
            var myPriceList = allPriceLists.StrSeek("WHERE intOID = " + theLastOrder.PriceListID.ToString())
                .Item(1) as RESTAURANTLib.RPriceList;

            var DOrder = string.Format(@"<Orders><PDAProperties><PDAName PDAName = """"/><OrderCode OrderCode=""""/></PDAProperties><Order><TableNumber TableNumber=""0""/><PrintOrder PrintOrder=""1""/><ChargeOrder ChargeOrder=""1""/><PriceList PriceList=""a54c3e25-e829-4981-b62e-93c718d4fea7"" /><PrintReceipt PrintReceipt=""1"" /><OrderCode>{0}</OrderCode></Order></Orders>",
              theLastOrder.CodeNumber);
            var delOrder = XDocument.Parse(DOrder);
            delOrder.Root.Element("Order").Element("PriceList").SetAttributeValue("PriceList", myPriceList.Name);
            // Marks the root Orders element so the receiver can treat it as a delivery order.
            delOrder.Root.SetAttributeValue("IsDeliveryOrder", "True");

            // The order's associate is cast to a DClient; any other type makes every client read
            // below throw.
            var theClient = (theLastOrder.GetAssociate() as DeliveryLib.DClient);
            var clientPhone = theClient.tel_1;
            var clientBell = theClient.bell;
            var comments1 = theClient.Comment;
            var comments2 = theClient.clientComment;
            var commentForClient = theClient.commentForClient;
            var clientArea = theClient.Area;
            var clientName = theClient.Name;
            var clientAddress = theClient.AddressName;
            var clientXML = XElement.Parse(@"<Client/>");
            clientXML.SetAttributeValue("ClientName", theClient.Name);
            clientXML.SetAttributeValue("ClientTelephone", theClient.tel_1);
            clientXML.SetAttributeValue("CommentsForOrder", theClient.Comment);
            clientXML.SetAttributeValue("CommentsForClient", theClient.commentForClient);
            clientXML.SetAttributeValue("ClientComments", theClient.clientComment);
            clientXML.SetAttributeValue("ClientFloor", theClient.floor);
            clientXML.SetAttributeValue("ClientBell", theClient.bell);
            clientXML.SetAttributeValue("Area", theClient.Area);

            ORDERSERVERLib.Address clientAdd = null;
            // Only the client's first address is used; with no address, the client-level Area and
            // AddressName stay as written.
            if (theClient.GetAddress().ToList<ORDERSERVERLib.Address>().Count() > 0)
            {

                clientAdd = theClient.GetAddress().ToList<ORDERSERVERLib.Address>()[0];
            }

            clientXML.SetAttributeValue("Address", theClient.AddressName);
            if (clientAdd != null)
            {
                // A stored address replaces the client's Area attribute with the address's own
                // Area.
                clientXML.SetAttributeValue("Area", clientAdd.Area);
                clientXML.SetAttributeValue("StreetNumber", clientAdd.StreetNum);
                clientXML.SetAttributeValue("Street", clientAdd.Name);
                clientXML.SetAttributeValue("Area", clientAdd.Area);
                clientXML.SetAttributeValue("PostalCode", clientAdd.Pc);
            }
            clientXML.SetAttributeValue("ClientObjectID", theClient.IntOID);
            //---------------------------------
            var OrderItems = theLastOrder.GetOrderItems();
            foreach (RESTAURANTLib.RMaterialOrderItem item in OrderItems.ToList<RESTAURANTLib.RMaterialOrderItem>())
            {
                var itemMat = (item.GetSaleProduct() as RESTAURANTLib.RMaterialProduct);
                var itemPrice = theLastOrder.itsPriceList.GetPriceFor(itemMat as ORDERSERVERLib.SaleProduct, 0);
                double overAllPrice = 0D;
                double itemQuantity = 0D;
                if (itemPrice != null)
                {
                    overAllPrice = itemPrice.Price;
                }
                if (overAllPrice == 0D)
                {
                    overAllPrice = itemMat.Price;
                }
                itemQuantity = item.Amount;
                overAllPrice = item.CalcFinal(0);
                var itemCode = itemMat.Code;
                // One item without a code aborts the whole export. The exception reaches
                // ViewModal's catch while DOrder is still null there, so no Order.xml is saved.
                if (string.IsNullOrEmpty(itemCode))
                {
                    throw new Exception(string.Format("το είδος {0} δεν έχει κωδικό", (itemMat as PRESISTENTCOMLib.ISharePersistObj).Name));
                }

                XElement orderItem = XElement.Parse("<Product/>");
                // Offer attributes are always written as placeholders: an all-zero Guid and an
                // empty OfferUID.
                orderItem.SetAttributeValue("OfferItemsID", Guid.Empty.ToString());
                orderItem.SetAttributeValue("OfferUID", "");
                orderItem.SetAttributeValue("OID", (itemMat as PRESISTENTCOMLib.ISharePersistObj).IntOID.ToString());
                orderItem.SetAttributeValue("UID", itemCode);
                orderItem.SetAttributeValue("ReceiptPrinted", item.ReceiptPrinted.ToString());
                var orderItemName = XElement.Parse("<name/>");
                orderItemName.Value = item.Name;
                orderItem.Add(orderItemName);
                // itemID carries the order item's own IntOID, while OID above carries the
                // product's IntOID.
                orderItem.Add(XElement.Parse(string.Format("<itemID  itemID=\"{0}\"></itemID>", item.IntOID)));
                orderItem.Add(XElement.Parse(string.Format("<Quantity Quantity=\"{0}\"></Quantity>", itemQuantity)));
                // orderItem has no parent yet, so it is added itself rather than copied, and
                // ingredients added to it below still show up in the document.
                delOrder.Root.Element("Order").Add(orderItem);
                // Only ingredients whose QuantCode differs from the product's default, or that the
                // product does not have, are exported as nested Product elements.
                foreach (RESTAURANTLib.RIngredAccompProd ingredient in item.theIngredAccompColl.GetGenericCollection().ToList<RESTAURANTLib.RIngredAccompProd>())
                {
                    var itemIngr = itemMat.theIngredAccompProds.GetGenericCollection().ToList<RESTAURANTLib.RIngredAccompProd>();
                    // Matched by name; if no default ingredient has this name, theIngredient is null.
                    var theIngredient = itemIngr.Where(prodIngr => prodIngr.Name == ingredient.Name).FirstOrDefault();
                    // For example, a default ingredient with QuantCode 1 that is ordered with
                    // QuantCode 2 is exported with QuantityCode 2. An ordered ingredient the
                    // product lacks is exported too, using its own material for the UID. A default
                    // ingredient ordered with an unchanged QuantCode is left out.
                    if (theIngredient == null || theIngredient.QuantCode != ingredient.QuantCode)
                    {
                        // The UID holds the ingredient material's IntOID, not a product code; none
                        // when the ingredient has no material.
                        itemCode = ((object)(theIngredient ?? ingredient).GetRMaterialProduct() as PRESISTENTCOMLib.ISharePersistObj)?.IntOID.ToString();
                        // Each exported ingredient gets fixed values: InReceipt 0, IngredPrice 0
                        // and IngrOrder 0. Only the name, OID, QuantCode and UID vary.
                        var orderIngr = XElement.Parse(string.Format(@"<Product><name name=""""/><QuantityCode QuantityCode=""{0}""/><InReceipt InReceipt=""0""/><IngredPrice IngredPrice=""0""/></Product>", ingredient.QuantCode));
                        orderIngr.Element("name").SetAttributeValue("name", ingredient.Name);
                        orderIngr.SetAttributeValue("OID", ingredient.IntOID.ToString());
                        orderIngr.SetAttributeValue("IngrOrder", "0");
                        orderIngr.SetAttributeValue("UID", itemCode);
                        orderItem.Add(orderIngr);
                    }
                }
            }

            // Appended last, so Client follows the Order element as the final child of the root.
            delOrder.Root.Add(clientXML);


            // The result is indented XML text, which ViewModal sends and, on failure, reparses to
            // save.
            DOrder = delOrder.ToString();
            return DOrder;
        }

    }
}
