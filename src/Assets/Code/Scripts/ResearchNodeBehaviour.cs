/*
 * startingResearchId becomes the prop's researchNode.researchId when the scene is moved in.
 */
using UnityEngine;

public class ResearchNodeBehaviour : MonoBehaviour
{
	public int startingResearchId;
}
