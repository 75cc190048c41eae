/*
 * Scene component holding the item type an end-goal sink starts with as input.
 */
using UnityEngine;

public class EndGoalSinkBehaviour : MonoBehaviour
{
	public ItemType startingInput;
}
