/*
 * An IAP transaction fixed at quantity 1, whose success handling is exactly that of
 * TransactionIAP.
 */
using UnityEngine;
 
namespace Market
{
    public class TransactionRemoveAds : TransactionIAP
    {
        public TransactionRemoveAds(Ticket ticket, bool buyOnce)
            : base(ticket, 1, buyOnce)
        {
            
        }

        protected override void PurchaseSucceded(OnePF.Purchase obj)
        {
            base.PurchaseSucceded(obj);
        }
    }
}
