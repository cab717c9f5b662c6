/*
 * Buys a ticket with real money through OpenIAB. The constructor subscribes to the shared
 * IAPListener and Excecute starts the plugin purchase. The outcome arrives later in
 * PurchaseSucceded, PurchaseFailed or BillingNotSupported, and each of these raises this
 * transaction's event and removes all three subscriptions. The purchase argument is not compared
 * with Ticket.
 */
using UnityEngine;
 
namespace Market
{
    public class TransactionIAP : ITransaction
    {
        protected float m_quantity;
        protected Ticket m_ticket;
        bool m_buyOnce;
        public TransactionIAP(Ticket ticket, float quantity, bool buyOnce)
        {
            m_ticket = ticket;
            m_buyOnce = buyOnce;
            m_quantity = quantity;

            // Subscribed at construction, before Excecute is called.
            IAPListener.Instance.PurchaseSucceded += PurchaseSucceded;
            IAPListener.Instance.PurchaseFailed += PurchaseFailed;
            IAPListener.Instance.BillingNotSupported += BillingNotSupported;
        }
        
        public event TransactionHandler Success;
        public event TransactionHandler Fail;

        public float Price { get { return 0; } set { } }
        public float Quantity { get{ return m_quantity;} set{m_quantity=value;} }
        public Ticket Ticket { get{ return m_ticket;} set{m_ticket=value;} }
        public Currency Exchange { get { return null; } set{} }
        public bool BuyOnce { get { return m_buyOnce; } set { m_buyOnce = value; } }
        
        public virtual void Excecute()
        {
            if (BuyOnce && Ticket.IsBought())
            {
                if (Fail != null)
                {
                    Fail(this);
                }
                return;
            } 
               
            // Only tickets with an IAP id start a purchase; any other ticket stops here without
            // raising either event.
            if (Ticket.IsIAP())
            {
                // The purchase is started with an empty developer payload.
                OnePF.OpenIAB.purchaseProduct(Ticket.IdIAP, ""); 
            }
        }

        /// <summary>
        /// Gives Quantity of the ticket and raises Success only when Give accepts it. It then
        /// unsubscribes and calls OnPurchaseCompleted on BxAds.GetInstance() when that returns
        /// non-null.
        /// </summary>
        protected virtual void PurchaseSucceded(OnePF.Purchase obj)
        {
            if (Store.Instance.Give(Ticket, Quantity))
            {
                if (Success != null)
                {
                    Success(this);
                }
            } 

            IAPListener.Instance.PurchaseSucceded -= PurchaseSucceded;
            IAPListener.Instance.PurchaseFailed -= PurchaseFailed;
            IAPListener.Instance.BillingNotSupported -= BillingNotSupported;

            if (BxAds.GetInstance() != null)
            {
                BxAds.GetInstance().OnPurchaseCompleted();
            }
        }

        /// <summary>
        /// Neither the error code nor the message is forwarded; subscribers only receive the
        /// transaction.
        /// </summary>
        protected virtual void PurchaseFailed(int codError, string obj)
        {
            if (Fail != null)
            {
                Fail(this);
            }

            IAPListener.Instance.PurchaseSucceded -= PurchaseSucceded;
            IAPListener.Instance.PurchaseFailed -= PurchaseFailed;
            IAPListener.Instance.BillingNotSupported -= BillingNotSupported;
        }

        protected virtual void BillingNotSupported(string obj)
        {
            if (Fail != null)
            {
                Fail(this);
            }

            IAPListener.Instance.PurchaseSucceded -= PurchaseSucceded;
            IAPListener.Instance.PurchaseFailed -= PurchaseFailed;
            IAPListener.Instance.BillingNotSupported -= BillingNotSupported;
        }
    }
}
