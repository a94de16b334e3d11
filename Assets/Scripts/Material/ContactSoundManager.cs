/*
 * Picks a random clip from the first pool whose material matches and whose clip list is not empty,
 * then passes it to SoundEffectCreator at the given position; with no match the clip passed on is
 * null.
 */
using UnityEngine;

[System.Serializable]
public class MaterialSoundPool
{
	public MaterialType Material;
	public AudioClip[] Clips;
}

public class ContactSoundManager : MonoBehaviour 
{
	public MaterialSoundPool[] SoundPools;

	public void PlaySoundOfTypeAtPos(Vector3 pos, MaterialType mat, float loudness, float range)
	{
		AudioClip clip = null;
		for(int i = 0; i < SoundPools.Length; ++i)
		{
			AudioClip[] clips = SoundPools[i].Clips;
			if(SoundPools[i].Material == mat && clips.Length > 0)
			{
				int rand = (int)(Random.value * clips.Length);
				if(rand >= clips.Length)
				{
					rand = clips.Length - 1;
				}
				clip = clips[rand];
				break;
			}
		}

		SoundEffectCreator.CreateSoundEffectEchoObject(false, pos, clip, loudness, range, false);
	}
}
