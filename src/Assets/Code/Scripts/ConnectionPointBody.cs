/*
 * Sets one connection point's item type and direction; NodeBody lists these components in point
 * order.
 */
using UnityEngine;

public class ConnectionPointBody : MonoBehaviour
{
	public ItemType fluidType;
	public ConnectionPointType connectionPointType;
}
