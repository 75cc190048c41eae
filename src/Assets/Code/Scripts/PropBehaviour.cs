/*
 * Marks a scene object as a prop and names its prototype.
 */
using UnityEngine;

public class PropBehaviour : MonoBehaviour
{
	public PropPrototypeId PropPrototypeId;
}
