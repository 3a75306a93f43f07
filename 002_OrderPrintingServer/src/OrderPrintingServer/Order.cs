/*
 * Builds an order from an XML element and writes it into restaurant persistence objects. The
 * constructor reads the order attributes and collects OrderItem objects from the OrderItems
 * children. TransferData then finds or creates the waiter by name, flags and saves the target
 * order, and applies cancellation. For each item whose product is found, it creates, fills and
 * saves a line item, attaches the product, adjusts stock and adds the item to the order.
 */
using System;
using System.Collections;
using System.Xml;
using RESTAURANTLib;
using ORDERSERVERLib;
using PRESISTENTCOMLib;

namespace OrderPrintingServer
{
    public class Order
    {
        private ArrayList OrderItems = new ArrayList();

        public DateTime OccupandDate;
        public DateTime OccupandEndDate;
        public bool Canceled;
        public string Waiter = "";

        public Order(XmlNode xmlNode)
        {
            // The node must be an XmlElement, or the cast yields null. GetAttribute returns "" for
            // a missing attribute, so a missing OccupandDate makes DateTime.Parse throw.
            OccupandDate = DateTime.Parse((xmlNode as XmlElement).GetAttribute("OccupandDate"));
            if((xmlNode as XmlElement).HasAttribute("OccupandEndDate"))
            {
                OccupandEndDate = DateTime.Parse((xmlNode as XmlElement).GetAttribute("OccupandEndDate"));
            }
            else
            {
                OccupandEndDate = OccupandDate;
            }
            Waiter = (xmlNode as XmlElement).GetAttribute("Waiter"); ;
            // A missing or unparsable Cancel value makes Boolean.Parse throw inside the try, and
            // Canceled stays false.
            String canceled = (xmlNode as XmlElement).GetAttribute("Cancel").ToLower();   
            try
            {
                Canceled = (bool) Boolean.Parse((canceled));
            }
            catch (Exception e )
            {

            }
            // Every OrderItems group is read, but only its OrderItem children become items; other
            // nodes are skipped.
            foreach (XmlNode theXmlNode in xmlNode.ChildNodes)
            {
                if (theXmlNode.Name == "OrderItems")
                {
                    foreach (XmlNode orderItemChildNode in theXmlNode.ChildNodes)
                    {
                        if (orderItemChildNode.Name == "OrderItem")
                        {
                            OrderItems.Add(new OrderItem(orderItemChildNode));
                        }
                    }
                }
            }
        }

        public void TransferData(RMaterialOrder RMaterialOrder)
        {
            IPersistentSet PersistentSet = new RWaiterFactory() as IPersistentSet;
            // A blank waiter name is replaced by a fixed placeholder, so the lookup and any new
            // waiter use the same name.
            if (this.Waiter == null || this.Waiter.Trim().Length == 0)
            {
                this.Waiter = "******************";
            }
            // Single quotes are doubled so that a name containing an apostrophe stays inside the
            // SQL string literal. Only the first result, at index 1, is used.
            RWaiter RWaiter = PersistentSet.StrSeek("WHERE Name = '" + this.Waiter.Replace("'", "''") + "'").Item(1) as RWaiter;
            // When the lookup yields no RWaiter, a new one is created under this name and saved
            // before it is assigned.
            if (RWaiter == null)
            {
                RWaiter = new RWaiter();
                (RWaiter as ISharePersistObj).Name = this.Waiter;
                (RWaiter as ISharePersistObj).Update();
            }
            
            RMaterialOrder.IsInCashRegistry = true;
            RMaterialOrder.waiterRecHisPerc = true;
            RMaterialOrder.Update();
            RMaterialOrder.itsWaiter = RWaiter;
            if (Canceled)
            {
                RMaterialOrder.ChangeState(OrderState.Canceled);
            }

            foreach (OrderItem orderItem in OrderItems)
            {
                PersistentSet = new RMaterialProductFactory() as IPersistentSet;

                // Items whose ProductOID matches no product are skipped without any error.
                RMaterialProduct RMaterialProduct = PersistentSet.StrSeek("WHERE IntOID = " + orderItem.ProductOID.ToString()).Item(1) as RMaterialProduct;
                if (RMaterialProduct != null)
                {
                    RMaterialOrderItem RMaterialOrderItem = new RMaterialOrderItem();
                    orderItem.TransferData(RMaterialOrderItem);
                    if (Canceled)
                    {
                        // A canceled order stores negative amounts. For example, quantity 2
                        // becomes -2, and that negative value is also passed to DecreaseAmount.
                        RMaterialOrderItem.Amount = -RMaterialOrderItem.Amount;
                    }
                    RMaterialOrderItem.Update();
                    RMaterialOrderItem.PutSaleProduct(RMaterialProduct as SaleProduct);
                    // Stock is reduced in the product's default unit only when isPACProd is false.
                    if(!RMaterialProduct.isPACProd)
                        RMaterialProduct.DecreaseAmount(RMaterialOrderItem.Amount, RMaterialProduct.DefUnit);
                    RMaterialOrder.AddOrderItem(RMaterialOrderItem as ORDERSERVERLib.OrderItem);
                }
            }
        }
    }
}
