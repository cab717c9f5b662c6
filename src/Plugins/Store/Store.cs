/*
 * Holds the game's currencies and tickets in one component that persists across scenes, saves them
 * to a JSON file under the persistent data path and reads them back, and sets up OpenIAB billing.
 * IAPListener re-raises the plugin's static billing events through its own instance events, so
 * each transaction can subscribe and unsubscribe for its own purchase. In Awake, Store merges the
 * inspector-set items and packs into one ticket list and reads the saved state. In Start it maps
 * IAP ids and initialises billing. Transactions handed to Buy call back into Give, Take and Enough
 * to move quantities, and every completed transaction triggers Save.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
 
namespace Market
{
    /// <summary>
    /// Shared relay between the static OpenIAB event manager and per-purchase subscribers; one
    /// instance, built lazily by Create or Instance.
    /// </summary>
    class IAPListener
    {
        static IAPListener s_instance = null;

        /// <summary>
        /// Raised only while the constructor's subscriptions are in place, that is, until Terminate
        /// runs.
        /// </summary>
        public event System.Action BillingSupported;
        public event System.Action<string> BillingNotSupported;
        public event System.Action<OnePF.Inventory> QueryInventorySucceded;
        public event System.Action<string> QueryInventoryFailed;
        public event System.Action<OnePF.Purchase> PurchaseSucceded;
        public event System.Action<int, string> PurchaseFailed;
        public event System.Action<OnePF.Purchase> ConsumePurchaseSucceded;
        public event System.Action<string> ConsumePurchaseFailed;

        /// <summary>
        /// Private, so the only instance is the one built by Create or Instance; relaying starts as
        /// soon as it exists.
        /// </summary>
        IAPListener()
        {
            OpenIABEventManager.billingSupportedEvent += Billing_Supported;
            OpenIABEventManager.billingNotSupportedEvent += Billing_NotSupported;
            OpenIABEventManager.queryInventorySucceededEvent += Billing_QueryInventorySucceeded;
            OpenIABEventManager.queryInventoryFailedEvent += Billing_QueryInventoryFailed;
            OpenIABEventManager.purchaseSucceededEvent += Billing_PurchaseSucceeded;
            OpenIABEventManager.purchaseFailedEvent += Billing_PurchaseFailed;
            OpenIABEventManager.consumePurchaseSucceededEvent += Billing_ConsumePurchaseSucceeded;
            OpenIABEventManager.consumePurchaseFailedEvent += Billing_ConsumePurchaseFailed;
        }

        /// <summary>
        /// Same lazy construction as Instance; Store calls it from OnEnable so the listener exists
        /// before Start and any transaction subscribe to it.
        /// </summary>
        public static void Create()
        {
            if (s_instance == null)
            {
                s_instance = new IAPListener();
            }
        }

        public static IAPListener Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new IAPListener();
                }
                return s_instance;
            }
        }

        /// <summary>
        /// Removes the constructor's subscriptions but leaves s_instance set, so later Create or
        /// Instance calls return this same object.
        /// </summary>
        public void Terminate()
        {
            OpenIABEventManager.billingSupportedEvent -= Billing_Supported;
            OpenIABEventManager.billingNotSupportedEvent -= Billing_NotSupported;
            OpenIABEventManager.queryInventorySucceededEvent -= Billing_QueryInventorySucceeded;
            OpenIABEventManager.queryInventoryFailedEvent -= Billing_QueryInventoryFailed;
            OpenIABEventManager.purchaseSucceededEvent -= Billing_PurchaseSucceeded;
            OpenIABEventManager.purchaseFailedEvent -= Billing_PurchaseFailed;
            OpenIABEventManager.consumePurchaseSucceededEvent -= Billing_ConsumePurchaseSucceeded;
            OpenIABEventManager.consumePurchaseFailedEvent -= Billing_ConsumePurchaseFailed;
        }

        /// <summary>
        /// Each Billing_ handler forwards its arguments unchanged; the null check skips raising an
        /// event that has no subscribers.
        /// </summary>
        void Billing_Supported()
        {
            if (BillingSupported != null)
            {
                BillingSupported();
            }
        }

        void Billing_NotSupported(string error)
        {
            if (BillingNotSupported != null)
            {
                BillingNotSupported(error);
            }
        }

        void Billing_QueryInventorySucceeded(OnePF.Inventory inventory)
        {
            if (QueryInventorySucceded != null)
            {
                QueryInventorySucceded(inventory);
            }
        }
        void Billing_QueryInventoryFailed(string error)
        {
            if (QueryInventoryFailed != null)
            {
                QueryInventoryFailed(error);
            }
        }

        void Billing_PurchaseSucceeded(OnePF.Purchase purchase)
        {
            if (PurchaseSucceded != null)
            {
                PurchaseSucceded(purchase);
            }
        }
        /// <summary>
        /// The plugin's error code is passed through together with its message.
        /// </summary>
        void Billing_PurchaseFailed(int codError, string error)
        {
            if (PurchaseFailed != null)
            {
                PurchaseFailed(codError, error);
            }
        }

        void Billing_ConsumePurchaseSucceeded(OnePF.Purchase purchase)
        {
            if (ConsumePurchaseSucceded != null)
            {
                ConsumePurchaseSucceded(purchase);
            }
        }

        void Billing_ConsumePurchaseFailed(string error)
        {
            if (ConsumePurchaseFailed != null)
            {
                ConsumePurchaseFailed(error);
            }
        }
    } 
	 
    /// <summary>
    /// Singleton inventory component; transactions and tickets reach it through Store.Instance.
    /// </summary>
    public class Store : MonoBehaviour
	{
        /// <summary>
        /// Set by the first Store to run Awake and never cleared.
        /// </summary>
        static Store s_instance = null;
        
		/// <summary>
		/// Passed to OpenIAB as the Google store key in Start.
		/// </summary>
		[SerializeField] protected string m_applicationKey;

        /// <summary>
        /// Relative to Application.persistentDataPath; used by both Read and Save.
        /// </summary>
        [SerializeField] protected string m_filePath;
		/// <summary>
		/// Written into the save file, and Read ignores any file whose Key differs from it.
		/// </summary>
		[SerializeField] protected string m_key;
		/// <summary>
		/// Element 0 is the currency that Coins reads and writes.
		/// </summary>
		[SerializeField] Currency[] m_currencies;
		[SerializeField] Ticket[] m_items;
		[SerializeField] TicketPack[] m_packs;
        /// <summary>
        /// Items followed by packs, built in Initialize; null before that.
        /// </summary>
        protected List<Ticket> m_tickets = null;
        /// <summary>
        /// Defaults to the current time in Initialize, is replaced by the saved value in Read, and
        /// is written back by Save.
        /// </summary>
        System.DateTime m_rewardDate;

        /// <summary>
        /// Read and Save both return early while this is false.
        /// </summary>
        bool m_initialized = false;

        public static Store Instance { get { return s_instance; } }
		public string FilePath { get { return m_filePath; } }
		public string Key { get { return m_key; } }
		/// <summary>
		/// Stock of the first currency, or 0 when there is none. The setter gives the difference,
		/// so assigning 30 when the stock is 100 gives -70 and leaves 30.
		/// </summary>
		public float Coins { get{ if(m_currencies.Length > 0) return m_currencies[0].Stock; return 0;} 
            set { float coin = value - Coins; Give(m_currencies[0], coin);}}
        public System.DateTime RewardDate { get { return m_rewardDate; } }
        public bool Initialized { get { return m_initialized; } }
        
        /// <summary>
        /// The first instance becomes the singleton and survives scene loads. A later copy destroys
        /// only this component, not its GameObject.
        /// </summary>
        void Awake()
		{
            if (s_instance == null)
            {
                s_instance = this;
                DontDestroyOnLoad(gameObject);
                Initialize();
            }
            else
            {
                Destroy(this);
            }
		}
        
        /// <summary>
        /// The ticket list must exist and m_initialized must be true before Read, since Read
        /// returns early otherwise and parses into m_tickets. s_instance is already set, so
        /// Ticket.Parse can call Store.Instance.Equip.
        /// </summary>
        protected virtual void Initialize()
        {
            m_tickets = new List<Ticket>();
            m_tickets.AddRange(m_items);
            m_tickets.AddRange(m_packs);

            m_rewardDate = System.DateTime.Now;
            m_initialized = true;

            Read();
        }

        void OnEnable()
        {
            IAPListener.Create();
        }

        void OnDisable()
        {
            IAPListener.Instance.Terminate();
        }

	    /// <summary>
	    /// Registers the consume handler, maps each IAP ticket's id to itself for the Google store,
	    /// then initialises billing with the options below.
	    /// </summary>
	    void Start()
	    {
	        IAPListener.Instance.PurchaseSucceded += IAP_PurchaseSucceded;
	         
            foreach (Ticket ticket in m_tickets)
            {
                if (ticket.IsIAP())
                {
                   OnePF.OpenIAB.mapSku(ticket.IdIAP,OnePF.OpenIAB_Android.STORE_GOOGLE, ticket.IdIAP);
                }
            }

	        OnePF.Options options = new OnePF.Options();
            // Purchases are not verified, the store is chosen by installer first, and no inventory
            // check runs at init.
            options.verifyMode = OnePF.OptionsVerifyMode.VERIFY_SKIP;
            options.storeSearchStrategy = OnePF.SearchStrategy.INSTALLER_THEN_BEST_FIT; 
	        options.checkInventory = false;
	        options.storeKeys = new Dictionary<string, string> {{OnePF.OpenIAB_Android.STORE_GOOGLE, m_applicationKey}};

	        OnePF.OpenIAB.init(options);
	    }

        /// <summary>
        /// Consumes every successful purchase right away so the product can be bought again. It
        /// runs alongside each transaction's own PurchaseSucceded handler.
        /// </summary>
        void IAP_PurchaseSucceded(OnePF.Purchase obj)
        {
            OnePF.OpenIAB.consumeProduct(obj);
            Debug.Log("CONSUMED: " + obj);
        }

	    /// <summary>
	    /// Consumes every purchase listed in the returned inventory.
	    /// </summary>
	    void QueryInventorySucceded(OnePF.Inventory obj)
        {
            List<OnePF.Purchase> all = obj.GetAllPurchases();
            foreach (OnePF.Purchase purchase in all)
            {
                OnePF.OpenIAB.consumeProduct(purchase);
            }
        }
        
        /// <summary>
        /// Saves before unbinding billing. A duplicate that Awake destroyed never initialised, so
        /// its Save returns at once.
        /// </summary>
        void OnDestroy()
		{
            Save();

            OnePF.OpenIAB.unbindService();
        }
        
		void Update()
		{
		}

		/// <summary>
		/// Goes through the Coins setter, so the amount is added to the first currency; a negative
		/// value lowers it.
		/// </summary>
		public void GainCoins(float coins)
		{
            Coins += coins;
		}

        /// <summary>
        /// Linear search that returns the first ticket with a matching id, or null.
        /// </summary>
        public Ticket FindTicket(string id)
        {
            foreach(Ticket ticket in m_tickets)
            {
                if(ticket.Id == id)
                {
                    return ticket;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null both when no ticket has the id and when the ticket found is not a T.
        /// </summary>
        public T FindTicket<T>(string id) where T : Ticket
        {
            Ticket ticket = FindTicket(id);
            if (ticket is T)
            {
                return (T)ticket;
            }
            return null;
        }

        /// <summary>
        /// True means only that the transaction was started; the outcome arrives through its
        /// Success or Fail events. The handlers are attached before Excecute, so transactions that
        /// finish synchronously still reach them.
        /// </summary>
        public bool Buy(ITransaction transaction)
        {
            if(transaction == null)
            {
                return false;
            }

            transaction.Success += TransactionCompleted;
            transaction.Fail += TransactionRejected;
            transaction.Excecute();
            return true;
        }

        /// <summary>
        /// Checks neither sign nor zero: a negative quantity lowers the stock and zero still
        /// returns true.
        /// </summary>
        public bool Give(Currency c, float quantity)
        {
            if(c == null)
            {
                return false;
            }

            c.Stock += quantity;
            return true;
        }

        /// <summary>
        /// Tickets are searched before currencies, so an id used by both resolves to the ticket.
        /// </summary>
        public bool Give(string id, float quantity)
        {
            Ticket ticket = FindTicket(id);
            if (ticket != null)
            {
                return Give(ticket, quantity);
            }

            Currency currency = FindCurrency(id);
            if (currency != null)
            {
                return Give(currency, quantity);
            }
            
            return false;
        }

        /// <summary>
        /// Rejects only a null ticket and zero; any other amount, including a negative one, is
        /// added, and the ticket is marked equipped.
        /// </summary>
        public bool Give(Ticket ticket, float quantity)
        {
            if(ticket == null)
            {
                return false;
            }

            if(quantity == 0)
            {
                return false;
            }

            ticket.Quantity += quantity;
            ticket.Equipped = true;

            return true;
        }

        /// <summary>
        /// Rejects zero and any amount above the current holding. With 3 held, Take(3) succeeds and
        /// leaves 0, while Take(4) returns false and changes nothing.
        /// </summary>
        public bool Take(Ticket ticket, float quantity)
        {
            if (ticket == null)
            {
                return false;
            }

            if(quantity == 0)
            {
                return false;
            }

            if(ticket.Quantity < quantity)
            {
                return false;
            }

            ticket.Quantity -= quantity;

            if (ticket.Quantity <= 0 && IsEquipped(ticket))
            {
                Unequip(ticket);
            }
            return true;
        }

        /// <summary>
        /// Subtracts only when Enough passes. With a stock of 10, taking 10 leaves 0 and taking 11
        /// returns false.
        /// </summary>
        public bool Take(Currency exchange, float quantity)
        {
            if(exchange == null)
            {
                return false;
            }

            if(Enough(exchange, quantity))
            {
                exchange.Stock -= quantity;
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when the stock is at least the quantity, so an exact match counts as enough.
        /// </summary>
        public bool Enough(Currency exchange, float quantity)
        {
            if(exchange == null)
            {
                return false;
            }

            if(exchange.Stock < quantity)
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Needs a positive quantity as well as the flag, so a ticket at 0 reads as unequipped
        /// whatever its flag says.
        /// </summary>
        public bool IsEquipped(Ticket t)
        {
            if(t == null)
            {
                return false;
            }

            if (t.Quantity <= 0)
            {
                return false;
            }

            return t.Equipped;
        }

        /// <summary>
        /// Refuses tickets whose quantity is not positive.
        /// </summary>
        public bool Equip(Ticket t)
        {
            if (t == null)
            {
                return false;
            }

            if (t.Quantity <= 0)
            {
                return false;
            }

            t.Equipped = true;
            return true;
        }
        
        /// <summary>
        /// Returns false when the flag is already off; the quantity is not checked.
        /// </summary>
        public bool Unequip(Ticket t)
        {
            if(t == null)
            {
                return false;
            }

            if(!t.Equipped)
            {
                return false;
            }

            t.Equipped = false;
            return true;
        }

        /// <summary>
        /// First currency with a matching id, or null.
        /// </summary>
        public Currency FindCurrency(string id)
        {
            foreach (Currency coin in m_currencies)
            {
                if (coin.Id == id)
                {
                    return coin;
                }
            }
            return null;
        }

        /// <summary>
        /// Attached by Buy; each successful transaction writes the whole inventory to disk.
        /// </summary>
        void TransactionCompleted(ITransaction transaction)
        { 
           Save();
        }	
        
        void TransactionRejected(ITransaction transaction)
        {
        }
        
        /// <summary>
        /// Returns without changes when not initialised, when the file is absent, when parsing
        /// yields null or when the stored Key differs. Otherwise it loads the reward date, then
        /// lets each currency and ticket parse its own entry by id.
        /// </summary>
        void Read()
        {
            if(!m_initialized)
                return;

            string json = null;
            
            string filePath = Path.Combine(Application.persistentDataPath, FilePath);
            if (!File.Exists(filePath))
                return;
            StreamReader reader = new StreamReader(filePath);
            json = reader.ReadToEnd();
            reader.Close();

            JSONNode root = JSON.Parse(json);

            if (root == null || !root["Key"].Value.Equals(Key))
                return;
            
            // DateTime.Parse and the ToString call in Save both use the current culture.
            m_rewardDate = System.DateTime.Parse(root["Reward Date"].Value);

            JSONNode currenciesNode = root["Currencies"];

            if(currenciesNode != null)
            {
                foreach(Currency coin in m_currencies)
                {
                    coin.Parse(currenciesNode[coin.Id]);
                }
            }

            JSONNode ticketsNode = root["Tickets"];

            if(ticketsNode != null)
            {
                foreach(Ticket ticket in m_tickets)
                {
                    ticket.Parse(ticketsNode[ticket.Id]);
                }
            }
        }

        /// <summary>
        /// Builds {Key, Reward Date, Currencies:{id: node}, Tickets:{id: node}} and overwrites the
        /// file at the same path that Read uses.
        /// </summary>
        public void Save()
        {
            if(!m_initialized)
                return;

            JSONClass rootNode = new JSONClass(); 
            rootNode["Key"] = Key;
            rootNode["Reward Date"] = m_rewardDate.ToString();
            
            JSONClass currenciesNode = new JSONClass();
            foreach(Currency c in m_currencies)
            {
                currenciesNode.Add(c.Id, c.Node());
            }
    
            JSONClass tickets = new JSONClass();
            foreach(Ticket ticket in m_tickets)
            {
                tickets.Add(ticket.Id, ticket.Node());
            }

            rootNode.Add("Currencies", currenciesNode);
            rootNode.Add("Tickets", tickets);

            string filePath = Path.Combine(Application.persistentDataPath, m_filePath);
            StreamWriter writer = new StreamWriter(filePath);
            writer.Write(rootNode.ToString());
            writer.Close();
        }
    }
}
