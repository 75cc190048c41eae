/*
 * Item types for a twin-input door's two points; secondNeeded goes to point 1.
 */
using UnityEngine;

public class DoubleDoorTwinInputBehaviour : MonoBehaviour
{
	public ItemType neededType;
	public ItemType secondNeeded;
}
