/*
 * Buys Quantity units of a ticket at Price each, paid in a currency held by Store, and reports
 * synchronously with exactly one Success or Fail. Buy-once blocks the purchase when the ticket is
 * already owned.
 */
using UnityEngine;
 
namespace Market
{
    public class TransactionVirtual : ITransaction
    {
        float m_price;
        float m_quantity;
        Ticket m_ticket;
        Currency m_currency;
        bool m_buyOnce;
        public TransactionVirtual(float price, float quantity,  Ticket ticket, Currency currency, bool buyOnce)
        {
            m_price = price;
            m_currency = currency;
            m_quantity = quantity;
            m_ticket = ticket;
            m_buyOnce = buyOnce;
        }

        public event TransactionHandler Success;
        public event TransactionHandler Fail;

        public float Price { get { return m_price; } set { m_price = value; } }
        public float Quantity { get{ return m_quantity;} set{m_quantity=value;} }
        public Ticket Ticket { get{ return m_ticket;} set{m_ticket=value;} }
        public Currency Exchange { get { return m_currency; } set { m_currency = value; } }
        public bool BuyOnce { get { return m_buyOnce; } set { m_buyOnce = value; } }

        public void Excecute()
        {
            if (BuyOnce && Ticket.IsBought())
            {
                if (Fail != null)
                {
                    Fail(this);
                }
                return;
            } 

            bool success = false;

            // The checks short-circuit in order. Enough tests the total, for example 5 × 2 = 10.
            // Give then adds the units, and Take charges the same total that Enough already
            // approved. If Give rejects the ticket, nothing is charged.
            if (Store.Instance.Enough(Exchange, Price * Quantity) 
                && Store.Instance.Give(Ticket, Quantity)
                && Store.Instance.Take(Exchange, Price * Quantity))
            {
                if (Success != null)
                {
                    Success(this);
                }
                success = true;
            }

            // The flag ensures Fail is raised only when Success was not.
            if (!success && Fail != null)
            {
                Fail(this); 
            }
        }
    }
}
