/*
 * Lists a node's ConnectionPointBody components in connection-point order.
 */
using UnityEngine;

public class NodeBody : MonoBehaviour
{
	public ConnectionPointBody[] connectionPointBodies;
}
