/*
 * Exercises each transaction type against Store.Instance with fixed ids and logs "SUCCESS" or
 * "FAIL" through shared handlers. Start hooks the button's click to BuyClick, whose body is empty.
 * Each of the other methods builds one transaction, subscribes the log handlers and passes it to
 * Buy.
 */
using UnityEngine;
 
namespace Market
{
    public class Test : MonoBehaviour
    {
        [SerializeField] Button m_buy;

        void Start()
        {
            m_buy.Click += BuyClick;
        }

        void BuyClick(Button button, Vector3 pointer)
        {
        }
        
        void Gift()
        {
            Ticket coin = Store.Instance.FindTicket("item-1"); 
            // Gives 2 of item-1 at no cost, with buy-once off.
            TransactionGift transaction = new TransactionGift(2, coin, false);
            transaction.Success += transaction_Success;
            transaction.Fail += transaction_Fail;
            Store.Instance.Buy(transaction);
        }

        void Virtual()
        {
            Ticket coin = Store.Instance.FindTicket("item-1"); 
            Currency coin1 = Store.Instance.FindCurrency("currency-1");
            // Price 5 per unit and quantity 2, so the purchase needs 10 of currency-1.
            TransactionVirtual transaction = new TransactionVirtual(5, 2, coin, coin1, false);
            transaction.Success += transaction_Success;
            transaction.Fail += transaction_Fail;
            Store.Instance.Buy(transaction);
        }

        void IAP()
        {
            Ticket coin = Store.Instance.FindTicket("android.test.purchased"); 
            // One unit, bought through the billing plugin.
            TransactionIAP transaction = new TransactionIAP(coin, 1, false);
            transaction.Success += transaction_Success;
            transaction.Fail += transaction_Fail;
            Store.Instance.Buy(transaction);
        }

        void Multiple()
        {
            // Two one-unit gifts; the combined transaction reports success only after both
            // succeed.
            TransactionMultiple mul = new TransactionMultiple(new TransactionGift[] {new TransactionGift(1,Store.Instance.FindTicket("item-1"),false),
                new TransactionGift(1,Store.Instance.FindTicket("item-2"),false)});
            mul.Success += transaction_Success;
            mul.Fail += transaction_Fail;
            Store.Instance.Buy(mul);
        }

        void Pack()
        {
            TicketPack pack = Store.Instance.FindTicket<TicketPack>("pack-1");
            Currency currency = Store.Instance.FindCurrency("currency-1");
            // Price 0 for one pack, so the pack and its contents are added without any charge.
            TransactionVirtualPack transaction = new TransactionVirtualPack(0, 1, pack, currency, false);
            transaction.Success += transaction_Success;
            transaction.Fail += transaction_Fail;
            Store.Instance.Buy(transaction);
        }

        void Consume()
        {
            Ticket coin = Store.Instance.FindTicket("item-1"); 
            // Takes the whole holding; Take rejects zero, so this fails when nothing is held.
            Store.Instance.Take(coin, coin.Quantity); 
        }

        void Coins()
        {
            Currency currency = Store.Instance.FindCurrency("currency-1");
            // Adds 500 to currency-1 without any checks.
            Store.Instance.Give(currency, 500); 
        }

        void transaction_Fail(ITransaction transaction)
        {
            Debug.Log("FAIL");
        }

        void transaction_Success(ITransaction transaction)
        {
            Debug.Log("SUCCESS");
        }
    }
}
