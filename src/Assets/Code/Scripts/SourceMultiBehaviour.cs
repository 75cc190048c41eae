/*
 * Scene component holding a multi-source prop's fluid item type.
 */
using UnityEngine;

public class SourceMultiBehaviour : MonoBehaviour
{
	public ItemType fluidType;
}
