using UnityEngine;

/// <summary>
/// The tile shop's stock, one count for each level on sale. A restock fills level-1 items up to
/// kStoreItemMaxLevel1Qty and adds kRestockMaxQty to the others.
/// </summary>
public class StoreController : MonoBehaviour
{
    [SerializeField]
    int[] items;

    int[] stock;

    /// <summary>
    /// clear empties the shop before the restock.
    /// </summary>
    public void ResetStoreInventory(bool clear)
    {
        if (stock == null || clear)
        {
            stock = new int[items.Length];
        }
        for (int i = 0; i < items.Length; i++)
        {
            stock[i] = items[i] == 1 ? Definitions.kStoreItemMaxLevel1Qty : stock[i] + Definitions.kRestockMaxQty;
        }
    }
}
