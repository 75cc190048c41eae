/*
 * Scene component holding a teleport pad's required fluid and its group number.
 */
using UnityEngine;

public class TeleportPadBehavior : MonoBehaviour
{
	public ItemType fluidRequired;
	public int group;
}
