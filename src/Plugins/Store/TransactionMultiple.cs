/*
 * Runs a batch of transactions as one. It raises Success once the number of inner successes
 * reaches the batch size, and raises Fail for each inner failure. The inner transactions are
 * subscribed just before each one is executed.
 */
using UnityEngine;
using System.Collections.Generic;
 
namespace Market
{
    public class TransactionMultiple : ITransaction
    {
        ITransaction[] m_transactions = null;
        /// <summary>
        /// Counts inner successes and is reset only by the constructor.
        /// </summary>
        int m_successN = 0;

        public TransactionMultiple(IEnumerable<ITransaction> transactions)
        {
            m_successN = 0;
            SetTransactions(transactions);
        }

        public event TransactionHandler Success;
        public event TransactionHandler Fail;

        public float Price { get { return 0; } set { } }
        public float Quantity { get{ return 0;} set{} }
        public Ticket Ticket { get{ return null;} set {} }
        public Currency Exchange { get { return null; } set { } }
        public bool BuyOnce { get { return false; } set { } }

        public ITransaction[] Transactions { get{ return m_transactions; } 
            set { SetTransactions(value); }}

        /// <summary>
        /// Counts the sequence, then copies it, so transactions is enumerated twice.
        /// </summary>
        protected void SetTransactions(IEnumerable<ITransaction> transactions)
        {
            int n = 0;
            var en = transactions.GetEnumerator();
            while (en.MoveNext())
            {
                n++;
            }

            m_transactions = new ITransaction[n];

            n = 0;
            foreach (ITransaction transaction in transactions)
            {
                m_transactions[n++] = transaction;
            }
        }

        /// <summary>
        /// Handlers are attached before each Excecute, so a transaction that finishes synchronously
        /// is counted at once. An empty batch never raises Success.
        /// </summary>
        public void Excecute()
        {
            foreach (ITransaction transaction in m_transactions)
            {
                transaction.Success += TransactionSuccess;
                transaction.Fail += TransactionFail;
                transaction.Excecute();
            }
        }

        /// <summary>
        /// Each failing inner transaction raises this Fail once more.
        /// </summary>
        void TransactionFail(ITransaction transaction)
        {
            if (Fail != null)
            {
                Fail(this);
            }
        }

        /// <summary>
        /// With 2 inner transactions, the first success makes 1 and raises nothing; the second
        /// makes 2, which is at least the length, so Success is raised.
        /// </summary>
        void TransactionSuccess(ITransaction transaction)
        {
            m_successN++;
            if (m_successN >= m_transactions.Length && Success != null)
            {
                Success(this);
            }
        }
    }
}
