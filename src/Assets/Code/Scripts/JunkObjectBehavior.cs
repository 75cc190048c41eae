/*
 * Scene component holding a junk object's given and needed items and its mesh index.
 */
using UnityEngine;

public class JunkObjectBehavior : MonoBehaviour
{
	public ItemType givenItem;
	public ItemType neededItem;
	public int meshIndex;
}
