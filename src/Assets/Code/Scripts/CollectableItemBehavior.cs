/*
 * Scene component holding the item type and amount for a collectable prop.
 */
using UnityEngine;

public class CollectableItemBehavior : MonoBehaviour
{
	public ItemType givenItem;
	public int amount;
}
