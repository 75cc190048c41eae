/*
 * maxAmount becomes the prop's starting storedAmount when the scene is moved in.
 */
using UnityEngine;

public class RefreshableLootBehavior : MonoBehaviour
{
	public int maxAmount;
	public ItemType itemGiven;
	public int amountPerPull;
}
