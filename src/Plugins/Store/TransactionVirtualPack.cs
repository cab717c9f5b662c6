/*
 * Buys whole packs one at a time with a currency. Each round checks that the price is affordable,
 * gives one pack, adds each content entry to the matching ticket or currency, and charges the
 * price. A single Success or Fail at the end reports whether every round succeeded.
 */
using UnityEngine;
 
namespace Market
{
    public class TransactionVirtualPack : ITransaction
    {
        float m_price;
        /// <summary>
        /// Whole packs only; the Quantity setter truncates, so 2.7 becomes 2.
        /// </summary>
        int m_quantity;
        TicketPack m_ticket;
        Currency m_currency;
        bool m_buyOnce;
        public TransactionVirtualPack(float price, int quantity,  TicketPack ticket, Currency currency, bool buyOnce)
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
        public float Quantity { get{ return m_quantity;} set{m_quantity=(int)value;} }
        /// <summary>
        /// The cast throws InvalidCastException when the ticket is not a TicketPack.
        /// </summary>
        public Ticket Ticket { get{ return m_ticket;} set{m_ticket=(TicketPack)value;} }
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

            bool success = true;

            // The loop keeps going after a failed round, and packs already delivered stay
            // delivered. With price 10, a stock of 25 and 3 packs, two rounds succeed, the third
            // fails, 5 remains and Fail is raised.
            for(int i=0; i<m_quantity; i++)
            {
                if (Store.Instance.Enough(Exchange, Price) 
                    && Store.Instance.Give(Ticket, 1))
                {
                    foreach(PackItem pi in m_ticket.Items)
                    {
                        // Contents resolve to a ticket first, then to a currency; ids matching
                        // neither are skipped.
                        Ticket t = Store.Instance.FindTicket(pi.item);
                        if(t != null)
                        {
                            Store.Instance.Give(t, pi.quantity);
                            continue;
                        }                            
                        Currency cu = Store.Instance.FindCurrency(pi.item);
                        if(cu != null)
                        {
                            Store.Instance.Give(cu, pi.quantity);
                        }
                    }

                    // Charging happens after the contents are added, and a rejected charge marks
                    // the whole purchase as failed.
                    if (!Store.Instance.Take(Exchange, Price))
                    {
                        success = false;
                    }
                }
                else
                {
                    success = false;
                }
            }

            // One event for the whole loop: Success only if no round set success to false.
            if (success)
            {
                if (Success != null)
                {
                    Success(this);
                }
            }
            else if (Fail != null)
            {
                Fail(this); 
            }
        }
    }
}
