/*
 * Gives a ticket quantity at no cost and reports the result synchronously through Success or Fail.
 * With buy-once set, a ticket that is already owned fails before anything is given.
 */
using UnityEngine;
 
namespace Market
{
    public class TransactionGift : ITransaction
    {
        float m_quantity;
        Ticket m_ticket;
        bool m_buyOnce;

        public TransactionGift(float quantity, Ticket ticket, bool buyOnce)
        {
            m_quantity = quantity;
            m_ticket = ticket;
            m_buyOnce = buyOnce;

        }

        public event TransactionHandler Success;
        public event TransactionHandler Fail;

        /// <summary>
        /// No price or currency is involved, and the setters ignore their values.
        /// </summary>
        public float Price { get { return 0; } set { } }
        public float Quantity { get{ return m_quantity;} set{m_quantity=value;} }
        public Ticket Ticket { get{ return m_ticket;} set{m_ticket=value;} }
        public Currency Exchange { get { return null; } set{} }

        public bool BuyOnce { get { return m_buyOnce; } set { m_buyOnce = value; } }
        
        public void Excecute()
        {
            // With buy-once on, any positive holding fails the gift before Give is called.
            if (BuyOnce && Ticket.IsBought())
            {
                if (Fail != null)
                {
                    Fail(this);
                }
                return;
            } 

            // Give returns false for a null ticket or a zero quantity, which raises Fail.
            if (Store.Instance.Give(Ticket, Quantity))
            {
                if(Success != null)
                {
                    Success(this);
                }
            } 
            else if(Fail != null)
            {
                Fail(this);
            }
        }
    }
}
