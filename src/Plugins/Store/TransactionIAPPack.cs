/*
 * Real-money purchase of a pack ticket. Once the plugin reports success, it gives one unit of the
 * ticket and then executes each contained transaction. The constructor copies the inner
 * transactions into an array and subscribes to the shared IAPListener. Excecute only starts the
 * purchase.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
 
namespace Market
{
    public class TransactionIAPPack : ITransaction
    {
        protected Ticket m_ticket;
        protected ITransaction[] m_items;
        bool m_buyOnce;
        public TransactionIAPPack(Ticket ticket, IEnumerable<ITransaction> items, bool buyOnce)
        {
            m_ticket = ticket;
            m_buyOnce = buyOnce;

            // Counts the sequence, then copies it, so items is enumerated twice.
            int n = 0;
            var en = items.GetEnumerator();
            while (en.MoveNext())
            {
                n++;
            }

            m_items = new ITransaction[n];

            n = 0;
            foreach (ITransaction transaction in items)
            {
                m_items[n++] = transaction;
            }

            IAPListener.Instance.PurchaseSucceded += PurchaseSucceded;
            IAPListener.Instance.PurchaseFailed += PurchaseFailed;
            IAPListener.Instance.BillingNotSupported += BillingNotSupported;
        }

        public event TransactionHandler Success;
        public event TransactionHandler Fail;

        public float Price { get { return 0; } set { } }
        /// <summary>
        /// Fixed at 1, so each successful purchase gives one unit of the pack ticket.
        /// </summary>
        public float Quantity { get{ return 1;} set{} }
        public Ticket Ticket { get{ return m_ticket;} set{m_ticket=value;} }
        public ITransaction[] Items { get { return m_items; } }
        public Currency Exchange { get { return null; } set { } }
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

            if (Ticket.IsIAP())
            {
                OnePF.OpenIAB.purchaseProduct(Ticket.IdIAP, "");
            }
        }

        /// <summary>
        /// Inner transactions run only after Give accepts the pack ticket; their own outcomes are
        /// not observed here, and Success follows them.
        /// </summary>
        protected virtual void PurchaseSucceded(OnePF.Purchase obj)
        {
            if (Store.Instance.Give(Ticket, Quantity))
            {
                foreach (ITransaction transaction in m_items)
                {
                    transaction.Excecute();
                }

                if (Success != null)
                {
                    Success(this);
                }
            } 
        }

        /// <summary>
        /// Raises Fail without forwarding the error code or message.
        /// </summary>
        protected virtual void PurchaseFailed(int codError, string obj)
        {
            if (Fail != null)
            {
                Fail(this);
            }
        }

        protected virtual void BillingNotSupported(string obj)
        {
            if (Fail != null)
            {
                Fail(this);
            }
        }
    }
}
