using System;
using SimpleJSON;
using UnityEngine;

namespace Market
{
	/// <summary>
	/// Only Stock survives a save and load. Id and Name come from the constructor.
	/// </summary>
	[Serializable]
	public class Currency : IItemStorageable
	{
		[SerializeField]
		protected string m_id;
		
		[SerializeField]
		protected float m_stock;
		
		[SerializeField]
		protected string m_name;
		
		public Currency (string id, float stock, string name)
		{
			m_id = id;
			m_stock = stock;
			m_name = name;
		}
		
		public string Id {
			get{ return m_id; }
			set{ m_id = value; }
		}
		
		public float Stock {
			get{ return m_stock; }
			set{ m_stock = value; }
		}
		
		public string Name {
			get{ return m_name; }
			set{ m_name = value; }
		}
		
		/// <summary>
		/// This method will be called when the Store is going to save the currency. 
		/// A JSON node must be returned with the properties you want to save. 
		/// Then these properties should be parsed in the method Parse.
		/// </summary>
		public virtual JSONNode Node() {
			// Stock is written as a string here, and Parse reads it back with AsFloat.
			JSONClass node = new JSONClass();
			node["Stock"] = Stock.ToString ();
			return node;
		}


		/// <summary>
		/// This method will be called when the currency is loaded.
		/// The node will be the same returned in the method Node.
		/// Its properties have to be parsed to their correct type.
		/// </summary>
		/// <param name='node'>
		/// Node.
		/// </param>
		public virtual void Parse (JSONNode node) {
			// A null node leaves Stock at its constructor value, as when nothing was saved yet.
			if (node == null) return;
			Stock = node["Stock"].AsFloat;
		}
	}
}
