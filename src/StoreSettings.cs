/*
 * Inspector-edited catalog of store items, each holding an internal ID, a generic and a Google
 * product ID, and a consumable flag. Lookups match on the effective product ID.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreSettings : MonoBehaviour
{
	[HeavyDutyInspector.ReorderableList(true)]
	public List<StoreItem> m_products;

    [System.Serializable]
    public class StoreItem
    {
        [SerializeField] string m_id;
        [SerializeField] string m_productId;
        [SerializeField] string m_productIdGoogle;
        [SerializeField] bool m_consumable;

        public string Id { get { return m_id; } }

        public bool IsConsumable { get { return m_consumable; } }

        public string ProductId
		{
			get{
				// An empty Google ID falls back to m_productId, so an item needs only one ID when
				// both are the same.
				if(!string.IsNullOrEmpty(m_productIdGoogle))
				{
					return m_productIdGoogle;
				}
				return m_productId;
			}
		}
    }

    public StoreItem GetStoreItemByProductId(string productId)
    {
        for (int i = 0; i < m_products.Count; i++)
        {
            // Null entries are skipped, the first match wins, and null is returned when nothing
            // matches.
            if (m_products[i].NotNull() && m_products[i].ProductId == productId)
            {
                return m_products[i];
            }
        }
        return null;
    }
}
