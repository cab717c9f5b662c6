namespace Market
{
    public delegate void TransactionHandler(ITransaction transaction);

    public interface ITransaction
    {
        event TransactionHandler Success;
        event TransactionHandler Fail;

        float Price { get; set; }
        float Quantity { get; set; }
        Ticket Ticket { get; set; }
        Currency Exchange { get; set; }
        bool BuyOnce { get; set; }

        void Excecute();
    }
}
