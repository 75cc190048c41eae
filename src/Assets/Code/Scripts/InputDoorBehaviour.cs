/*
 * Scene component holding the one item type an input door needs.
 */
using UnityEngine;

public class InputDoorBehaviour : MonoBehaviour
{
	public ItemType neededType;
}
