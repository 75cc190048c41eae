/*
 * Mirrors each World prop onto a GameObject matched by index, adding an object whenever the prop
 * count outgrows the list, and copies the prototype name, position and rotation on every sync.
 */
using System.Collections.Generic;
using UnityEngine;

public unsafe class PropSyncer
{
	World world;
	List<GameObject> propObjects = new List<GameObject>();

	public PropSyncer(World world)
	{
		this.world = world;
	}

	public void sync()
	{
		for (int i = 0; i < world.props.count; i++)
		{
			if (i == propObjects.Count)
				propObjects.Add(new GameObject());

			Prop* prop = world.get(new Handle<Prop> { index = i });
			propObjects[i].name = prop->prototypeId.ToString();
			propObjects[i].transform.position = prop->position;
			propObjects[i].transform.eulerAngles = prop->eulerRotation;
		}
	}
}
