/*
 * Plays one-shot sound effects through a pool of AudioSource objects. playOnce reuses a free
 * source or creates one, and doUpdate, called every tick, moves finished sources back to the free
 * list. Both parent sources under objects on SystemHolder.instance, so initGame must have run
 * first.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundEffectManager
{
	private List<AudioSource> freeList = new List<AudioSource>();
	private List<AudioSource> liveList = new List<AudioSource>();

	public void playOnce(string name)
	{
		AudioClip clip = Resources.Load<AudioClip>("SoundEffects/"+name);

		SUtil.ReleaseAssert(clip != null, "SoundEffectManager: Can't find sound effect "+name);

		AudioSource source = null;

		if (freeList.Count > 0)
		{
			source = freeList[freeList.Count - 1];
			freeList.RemoveAt(freeList.Count - 1);
			liveList.Add(source);
		}
		else
		{
			source = new GameObject("AudioSource").AddComponent<AudioSource>();
			liveList.Add(source);
		}

		source.gameObject.SetActive(true);
		source.transform.parent = SystemHolder.instance.liveListObject.transform;
		source.clip = clip;
		source.Play();
	}

	public void doUpdate()
	{
		int i = 0;
		while (i < liveList.Count)
		{
			// The index advances only when nothing was removed, because RemoveAt shifts the next
			// source into slot i.
			if (liveList[i].isPlaying == false)
			{
				AudioSource source = liveList[i];

				liveList.RemoveAt(i);
				freeList.Add(source);

				source.transform.parent = SystemHolder.instance.freeListObject.transform;
				source.gameObject.SetActive(false);
			}
			else
				i += 1;
		}
	}
}
