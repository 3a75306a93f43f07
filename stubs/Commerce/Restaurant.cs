// Stand-in for the restaurant classes of the business-object server (RESTAURANTLib): the
// assistance singleton, tables with their occupants and state, restaurant orders and items with
// ingredients, products with stock, price lists and waiters.
using System;
using System.Linq;
using ORDERSERVERLib;
using PRESISTENTCOMLib;
using UNITMEASURELib;

namespace RESTAURANTLib
{
    public interface IRSingleAssistance
    {
        int GetOrderCodeNumber();
    }

    public interface IRTable : IRResource
    {
        void CloseCurrentOccupant();

        ROccupantCollection GetOccupants(DateTime from, DateTime to);

        void AddOccupant(ROccupant occupant);
    }

    /// <summary>
    /// The settings of the restaurant, one object. The business day starts at midnight unless the
    /// database says otherwise.
    /// </summary>
    public class RSingleAssistance : PersistObj, IRSingleAssistance
    {
        private DateTime? dayStartsAt;

        public int SingletonObject { get; set; }

        public bool TechnicianMode { get; set; }

        public DateTime DayStartsAt
        {
            get { return dayStartsAt ?? DateTime.Today; }
            set { dayStartsAt = value; }
        }

        public string ordersPrinter { get; set; }

        public string BillPrinter { get; set; }

        public bool printPreview { get; set; }

        public bool EnableOrderitemControl { get; set; }

        internal int LastOrderCode { get; set; }

        public int GetOrderCodeNumber()
        {
            return ++LastOrderCode;
        }
    }

    public enum State
    {
        Available = 0,
        NotAvailable = 1,
        AvailableShort = 2
    }

    public class ResourceState : PersistObj
    {
        public State theCurrentState { get; set; }
    }

    public class ROccupant : PersistObj
    {
        internal readonly RMaterOrderCollection Orders = new RMaterOrderCollection();

        public string comments { get; set; }

        public DateTime OccupantDateIn { get; set; }

        public DateTime OccupantDateOut { get; set; }

        public void AddOrder(RMaterialOrder order)
        {
            Orders.Add(order);
        }
    }

    public class ROccupantCollection : ObjectSet<ROccupant>
    {
    }

    public class RMaterOrderCollection : ObjectSet<RMaterialOrder>
    {
    }

    /// <summary>
    /// A table: its current occupant holds the open orders; an order makes the table not
    /// available.
    /// </summary>
    public class RTable : PersistObj, IRTable
    {
        private readonly ROccupantCollection occupants = new ROccupantCollection();

        public int resNumber { get; set; }

        public ResourceState theResourceState { get; set; }

        public ROccupant currentOccupant { get; private set; }

        public void ChangeState(State newState)
        {
            if (theResourceState == null)
            {
                theResourceState = new ResourceState();
                theResourceState.Update();
            }
            theResourceState.theCurrentState = newState;
        }

        public void AddOrder(RMaterialOrder order)
        {
            if (currentOccupant == null)
            {
                currentOccupant = new ROccupant { OccupantDateIn = DateTime.Now };
                currentOccupant.Update();
                occupants.Add(currentOccupant);
            }
            currentOccupant.AddOrder(order);
            ChangeState(State.NotAvailable);
        }

        public void DeleteOrder(RMaterialOrder order)
        {
            foreach (ROccupant occupant in occupants.All<ROccupant>())
            {
                occupant.Orders.Remove(order);
            }
        }

        public RMaterOrderCollection GetOrders()
        {
            var orders = new RMaterOrderCollection();
            if (currentOccupant != null)
            {
                foreach (RMaterialOrder order in currentOccupant.Orders.All<RMaterialOrder>())
                {
                    orders.Add(order);
                }
            }
            return orders;
        }

        public RMaterialOrder GetLastOrder()
        {
            return occupants.All<ROccupant>().SelectMany(occupant => occupant.Orders.All<RMaterialOrder>()).LastOrDefault();
        }

        public void CloseCurrentOccupant()
        {
            if (currentOccupant != null)
            {
                currentOccupant.OccupantDateOut = DateTime.Now;
                currentOccupant = null;
            }
        }

        public ROccupantCollection GetOccupants(DateTime from, DateTime to)
        {
            var found = new ROccupantCollection();
            foreach (ROccupant occupant in occupants.All<ROccupant>().Where(occupant => occupant.OccupantDateIn >= from && occupant.OccupantDateIn <= to))
            {
                found.Add(occupant);
            }
            return found;
        }

        public void AddOccupant(ROccupant occupant)
        {
            occupants.Add(occupant);
        }
    }

    public class RWaiter : PersistObj
    {
        public int NumOfPayedOrders { get; set; }

        public double ValueOfPayedOrders { get; set; }
    }

    public class RProductionPlace : PersistObj
    {
        internal string Printer { get; set; }
    }

    public class RMaterialProduct : SaleProduct, IRMaterialProduct
    {
        public RIngredAccompProdColl theIngredAccompProds { get; } = new RIngredAccompProdColl();

        public IUnit DefUnit { get; set; }

        public bool isPACProd { get; set; }

        public bool WeightUpProduct { get; set; }

        internal RProductionPlace ProductionPlace { get; set; }

        /// <summary>
        /// Lowers the stock by Amount; a negative Amount raises it.
        /// </summary>
        public double DecreaseAmount(double Amount, IUnit UnitMeasure)
        {
            this.Amount -= Amount;
            return this.Amount;
        }

        protected internal override void Attach(PersistObj child)
        {
            theIngredAccompProds.Add(child);
        }
    }

    /// <summary>
    /// An ingredient or accompaniment of a product or of an order item.
    /// </summary>
    public class RIngredAccompProd : PersistObj
    {
        public double price { get; set; }

        public double Quant { get; set; }

        public int QuantCode { get; set; }

        public int CheckInSelection { get; set; }

        public int HasChange { get; set; }

        internal RMaterialProduct Product { get; set; }

        public RMaterialProduct GetRMaterialProduct()
        {
            return Product;
        }
    }

    public class RIngredAccompProdColl : ObjectSet<RIngredAccompProd>
    {
    }

    public class RMatOrdItemCollection : ObjectSet<RMaterialOrderItem>
    {
    }

    public class RMaterialOrderItem : MaterialOrderItem
    {
        public RIngredAccompProdColl theIngredAccompColl { get; } = new RIngredAccompProdColl();

        public bool PayedBeforeBill { get; set; }

        public int AmountPayed { get; set; }

        public int StockInform { get; set; }

        public DateTime MoveDate { get; set; }

        public bool ReceiptPrinted { get; set; }

        public int CashierSection { get; set; }

        public bool WeightUpOrdItem { get; set; }

        public void AddIngredAccomp(RIngredAccompProd ingredient)
        {
            ingredient.Update();
            theIngredAccompColl.Add(ingredient);
        }

        public RIngredAccompProdColl GetIngredAccompColl()
        {
            return theIngredAccompColl;
        }

        public RProductionPlace GetProductionPlace()
        {
            var product = RoleAObj as RMaterialProduct;
            return product == null ? null : product.ProductionPlace;
        }

        /// <summary>
        /// Marks each ingredient whose quantity differs from the product's own (or that the product
        /// does not have) as a change; a change costs the price of the product's ingredient.
        /// </summary>
        public bool HasChange(object reserved)
        {
            var product = RoleAObj as RMaterialProduct;
            var defaults = product == null ? new RIngredAccompProd[0] : product.theIngredAccompProds.All<RIngredAccompProd>().ToArray();
            foreach (RIngredAccompProd ingredient in theIngredAccompColl.All<RIngredAccompProd>())
            {
                RIngredAccompProd own = defaults.FirstOrDefault(candidate => candidate.Name == ingredient.Name);
                ingredient.HasChange = own == null || own.QuantCode != ingredient.QuantCode ? 1 : 0;
                if (ingredient.HasChange != 0 && own != null)
                {
                    ingredient.price = own.price;
                }
            }
            return theIngredAccompColl.All<RIngredAccompProd>().Any(ingredient => ingredient.HasChange != 0);
        }

        protected internal override void Attach(PersistObj child)
        {
            theIngredAccompColl.Add(child);
        }
    }

    public class RMaterialOrder : MaterialOrder, IRMaterialOrder
    {
        public int Invoiced { get; set; }

        public OrderState theOrderState { get; set; }

        public int tableNumber { get; set; }

        public string thePDAName { get; set; }

        public DateTime ordDate { get; set; }

        public bool IsInCashRegistry { get; set; }

        public bool waiterRecHisPerc { get; set; }

        public bool NoCharge { get; set; }

        public bool PrintReciept { get; set; }

        public int CodeNumber { get; set; }

        public bool ordercorrected { get; set; }

        public bool Printord { get; set; }

        public int NumOfWeightUpOrdItems { get; set; }

        public int NumOfProdPlaces { get; set; }

        public RPriceList itsPriceList { get; set; }

        public RWaiter itsWaiter { get; set; }

        public RSingleAssistance theAssistance { get; set; }

        public void ChangeState(OrderState newState)
        {
            theOrderState = newState;
        }
    }

    /// <summary>
    /// A price list: the price of a product, or, where the list has none, the product's own price
    /// (kept in the list when CreateIfNotExist is not 0).
    /// </summary>
    public class RPriceList : PersistObj, IPriceList
    {
        private readonly ObjectSet<ProductPrice> prices = new ObjectSet<ProductPrice>();

        public ProductPrice GetPriceFor(SaleProduct TheProduct, int CreateIfNotExist)
        {
            ProductPrice price = prices.All<ProductPrice>().FirstOrDefault(candidate => candidate.Product == TheProduct);
            if (price == null)
            {
                price = new ProductPrice { Product = TheProduct, Price = TheProduct.Price };
                if (CreateIfNotExist != 0)
                {
                    price.Update();
                    prices.Add(price);
                }
            }
            return price;
        }

        protected internal override void Attach(PersistObj child)
        {
            prices.Add(child);
        }
    }

    public class RMessage
    {
        public string Name { get; set; }

        public string RPDAName { get; set; }
    }

    public class RTableMessage : RMessage
    {
        public RTable theTable { get; set; }

        public RTable TheTransferTable { get; set; }
    }

    public class RSingleAssistanceFactory : PersistentSet<RSingleAssistance>
    {
    }

    public class RTableFactory : PersistentSet<RTable>
    {
    }

    public class RWaiterFactory : PersistentSet<RWaiter>
    {
    }

    public class RMaterialOrderFactory : PersistentSet<RMaterialOrder>
    {
    }

    public class RMaterialOrderItemFactory : PersistentSet<RMaterialOrderItem>
    {
    }

    public class RMaterialProductFactory : PersistentSet<RMaterialProduct>
    {
    }

    public class RPriceListFactory : PersistentSet<RPriceList>
    {
    }
}
