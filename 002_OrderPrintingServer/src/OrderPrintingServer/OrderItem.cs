/*
 * Parses one order line from XML and copies it onto a restaurant order item. It also converts the
 * VAT-inclusive line total into a net unit price.
 */
using System;
using System.Xml;
using ORDERSERVERLib ;
using RESTAURANTLib;
using PRESISTENTCOMLib;
using System.Collections;

namespace OrderPrintingServer
{
    public class OrderItem
    {
        /// <summary>
        /// Filled with one Ingredient for each child of every IngredAccompProd node.
        /// </summary>
        ArrayList Ingredients = new ArrayList();

        public string Name;

        public double Quantity;

        public double Price;

        public double Vat;

        public int ProductOID;

        public OrderItem(XmlNode xmlNode)
        {
            Name = (xmlNode as XmlElement).GetAttribute ("Name");

            // Each numeric attribute is parsed separately, and a missing or malformed value leaves
            // that field at 0.
            try
            {
                Quantity = Double.Parse((xmlNode as XmlElement).GetAttribute("Quantity"));
            }
            catch
            {
            }

            try
            {
                Price = Double.Parse((xmlNode as XmlElement).GetAttribute("Price"));
            }
            catch
            {
            }

            try
            {
                Vat = Double.Parse((xmlNode as XmlElement).GetAttribute("Vat"));
            }
            catch
            {
            }

            try
            {
                ProductOID = Int32.Parse((xmlNode as XmlElement).GetAttribute("ProdOID"));
            }
            catch
            {
            }

            // Enumerating an XmlNode walks its child nodes.
            foreach (XmlNode theXmlNode in xmlNode)
            {
                if (theXmlNode.Name == "IngredAccompProd")
                {
                    foreach (XmlNode ingredient in theXmlNode)
                    {
                        Ingredients.Add(new Ingredient(ingredient));
                    }
                }
            }
        }

        public void TransferData(RMaterialOrderItem RMaterialOrderItem)
        {            
            RMaterialOrderItem.Name = this.Name;
            RMaterialOrderItem.Amount = this.Quantity;
            RMaterialOrderItem.vat = this.Vat;
            // Turns the gross line total into a net unit price: Price 24, Vat 20, Quantity 2 gives
            // 24 / 1.2 / 2 = 10. A Quantity of 0 yields a non-finite double rather than an
            // exception.
            RMaterialOrderItem.Price = this.Price / ((100.0 + this.Vat) / 100.0) / this.Quantity;
            RMaterialOrderItem.StockInform = -1;
            RMaterialOrderItem.MoveDate = DateTime.Now;
            foreach (Ingredient ingredient in Ingredients)
            {
                
            }
        }
    }

    public class Ingredient
    {
        public Ingredient(XmlNode xmlNode)
        {
        }

        public void TransferData(RIngredAccompProd RIngredAccompProd)
        { 
        }
    }
}
