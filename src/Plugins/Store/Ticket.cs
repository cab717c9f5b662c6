/*
 * A serializable inventory entry with ids, texts, an equipped flag and a quantity. It converts
 * itself to and from a SimpleJSON node for Store's save file, and equality is by Id. TicketPack
 * adds a list of item-id and quantity pairs, which TransactionVirtualPack hands out when a pack is
 * bought.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
 
namespace Market
{
	[Serializable]
	public class Ticket : IItemStorageable
	{
		[SerializeField] protected string m_id;
		[SerializeField] protected string m_idIAP;
		[SerializeField] protected string m_description;
		[SerializeField] protected string m_name;
		/// <summary>
		/// Not serialized by Unity; it is kept only through Node and Parse.
		/// </summary>
		protected bool m_equipped;
		[SerializeField] protected float m_quantity = 0;

		public Ticket(string id, string inapId, string name, string description, float quantity)
		{
			m_id = id;
			m_idIAP = inapId;

			m_quantity = quantity;
			m_description = description;
			m_name = name;
			m_equipped = false;
		}

		public string Id { get { return m_id; } set { m_id = value; } }
		public string IdIAP { get { return m_idIAP; } set { m_idIAP = value; } }
		public string Description { get { return m_description; } set { m_description = value; } }
		public string Name { get { return m_name; } set { m_name = value; } }
		public bool Equipped { get { return m_equipped; } set { m_equipped = value; } }
		public float Quantity { get { return m_quantity; } set { m_quantity = value; } }

		/// <summary>
		/// Any positive quantity counts as bought; the buy-once checks in the transactions rely on
		/// this.
		/// </summary>
		public virtual bool IsBought() 
		{
			if( Quantity > 0 )
				return true;
			return false;
		}
		 
		/// <summary>
		/// Equipped and Quantity are stored as strings; Store.Save files this node under the
		/// ticket's Id.
		/// </summary>
		public virtual JSONNode Node()
		{
			JSONClass v = new JSONClass();
            v.Value = Id;    
            v["Equipped"] = Equipped.ToString();
            v["Quantity"] = Quantity.ToString();
			return v;
		}

		/// <summary>
		/// A null node leaves the ticket untouched. Quantity is set first, so equipping through
		/// Store succeeds only when the restored quantity is positive; a saved false never clears
		/// the flag.
		/// </summary>
		public virtual void Parse(JSONNode node)
		{
			if (node == null)
				return;

			bool equipped = false;
			float quantity = 0;

			equipped	= node["Equipped"].AsBool;
			quantity 	= node["Quantity"].AsFloat;

			Quantity = quantity;
            if (equipped)
                Store.Instance.Equip(this);
		}

		/// <summary>
		/// True for any non-empty IAP id; Store maps these ids and TransactionIAP purchases only
		/// these tickets.
		/// </summary>
		public bool IsIAP()
	    {
	        if (m_idIAP.Length > 0)
            {
                return true;
	        }
	        return false;
	    }
		
		/// <summary>
		/// Two tickets with the same Id are equal, and GetHashCode uses Id to stay consistent with
		/// this.
		/// </summary>
		public override bool Equals(object obj)
		{
		    if (obj is Ticket)
		    {
                Ticket t = (Ticket)obj;
                return Id.Equals(t.Id);
		    }
		    return base.Equals(obj);
		}
		
		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}
	}

    [Serializable]
    public class PackItem
    {
        /// <summary>
        /// Id of a ticket or a currency; TransactionVirtualPack looks for a ticket first.
        /// </summary>
        public string item;
        public float quantity;
    }

    [Serializable]
    public class TicketPack : Ticket
    {
        [SerializeField] protected PackItem[] m_items;

        public TicketPack(string id, string inapId, string name, string description, float quantity, IEnumerable<PackItem> items)
            : base(id, inapId, name, description, quantity)
        {
            SetItems(items);
        }

        public PackItem[] Items { get { return m_items; } set { SetItems(value); } }

        /// <summary>
        /// Counts the sequence, then copies it into a new array, so the items are enumerated twice.
        /// </summary>
        public void SetItems(IEnumerable<PackItem> items)
        {
            int n = 0;
            var en = items.GetEnumerator();
            while (en.MoveNext())
            {
                n++;
            }

            m_items = new PackItem[n];

            n = 0;
            foreach (PackItem ticket in items)
            {
                m_items[n++] = ticket;
            }
        }
    }
}
