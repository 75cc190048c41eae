/*
 * Polls every KeyCode once in update and keeps those pressed this tick, so GetKeyDown answers from
 * that snapshot until the next update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class InputFixed
{
	static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

	public static void update()
	{
		keysDown.Clear();
		foreach (KeyCode key in Enum.GetValues<KeyCode>())
			if (Input.GetKeyDown(key))
				keysDown.Add(key);
	}

	public static bool GetKeyDown(KeyCode key)
	{
		return keysDown.Contains(key);
	}
}
