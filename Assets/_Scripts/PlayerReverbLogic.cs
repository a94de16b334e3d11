/*
 * Keeps a pool of named reverb layers, each tied by its id to the AudioReverbZone at that index
 * among this object's zones. Add creates a zone and layer, Modify retargets one, and Remove zeros
 * or shrinks one; Update moves radii of layers flagged incToTarget, snaps them to the target when
 * reached, destroys zones marked for removal and renumbers ids. Start must run before the first
 * Add, since it creates the lists.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Bookkeeping for one zone: target radii and per-second velocities for growing or shrinking, and
/// whether reaching the target removes it.
/// </summary>
public class ReverbLayer
{
    public string key;
    public int id;
    public AudioReverbPreset preset;
    public float minDistTarget;
    public float maxDistTarget;
    public float minDistVel;
    public float maxDistVel;
    public bool incToTarget = false;
    public bool toRemove = false;
}

public class PlayerReverbLogic : MonoBehaviour 
{
	public ArrayList ReverbPool;
	public ArrayList RemovePool;

	// Use this for initialization
	void Start () 
	{
		ReverbPool = new ArrayList();
		RemovePool = new ArrayList();
	}
	
	// Update is called once per frame
	void Update () 
	{
		for(int i =0; i < ReverbPool.Count; i ++)
		{
			ReverbLayer reverblayer = (ReverbLayer)ReverbPool[i];
			if(reverblayer.incToTarget)
			{
				// GetComponents returns zones in component order, which the pool order and ids are
				// kept in line with.
				AudioReverbZone reverbzone = GetComponents<AudioReverbZone>()[reverblayer.id];
				reverbzone.minDistance += reverblayer.minDistVel * Time.deltaTime;
				reverbzone.maxDistance += reverblayer.maxDistVel * Time.deltaTime;
				// reached or passed: no distance left to go the way it moves
				bool minDistReached = (reverblayer.minDistTarget - reverbzone.minDistance) * reverblayer.minDistVel <= 0.0f;
				bool maxDistReached = (reverblayer.maxDistTarget - reverbzone.maxDistance) * reverblayer.maxDistVel <= 0.0f;
				if( minDistReached && maxDistReached)
				{
					reverbzone.minDistance = reverblayer.minDistTarget; 
					reverbzone.maxDistance = reverblayer.maxDistTarget; 
					reverblayer.incToTarget = false;
					if(reverblayer.toRemove)
					{
						// Destroy takes effect at the end of the frame, so later layers in this
						// loop still index the zones as before.
						Destroy(reverbzone);
						RemovePool.Add(reverblayer);
					}
				}
			}
		}
		
		// Removed layers leave the pool only after the loop; then ids are renumbered, so with
		// three layers, removing id 1 turns the old id 2 into 1, matching the zones left after
		// destruction.
		if( RemovePool.Count > 0 )
		{
			for(int i =0; i < RemovePool.Count; i ++)
			{
				ReverbLayer reverblayer = (ReverbLayer)RemovePool[i];
				ReverbPool.Remove(reverblayer);
			}
			RemovePool.Clear();
			for(int i =0; i < ReverbPool.Count; i ++)
			{
				ReverbLayer reverblayer = (ReverbLayer)ReverbPool[i];
				reverblayer.id = i;
			}
		}
	}
	
	
	public void AddReverbLayer(string key, AudioReverbPreset preset, float startMin, float startMax, bool initialGrowth, float targetMin, float targetMax, float timeToTarget	)
	{
		bool found = false;
		for(int i =0; i < ReverbPool.Count; i ++)
		{
			ReverbLayer reverblayer = (ReverbLayer)ReverbPool[i];
			// Keys are unique: adding an existing key does nothing, even with a different preset.
			if(reverblayer.key == key)
			{
				found = true;
				break;
			}
		}
		
		if(found)
			return;
		
		///CREATE REVB LAYER
		ReverbLayer newReverbLayer = new ReverbLayer();
		newReverbLayer.key = key;
		newReverbLayer.preset = preset;
		// Growth needs a positive time; otherwise the zone just stays at the start radii.
		initialGrowth = (timeToTarget > 0.0f) ? initialGrowth : false;
		newReverbLayer.incToTarget = initialGrowth;
		if(initialGrowth)
		{
			newReverbLayer.maxDistTarget = targetMax;
			newReverbLayer.minDistTarget = targetMin;
			// Example: start max 10, target 30 over 4 seconds gives maxDistVel 5 per second.
			newReverbLayer.maxDistVel = (targetMax - startMax) / timeToTarget;
			newReverbLayer.minDistVel = (targetMin - startMin) / timeToTarget;
		}
		else
		{
			newReverbLayer.maxDistTarget = 0.0f;
			newReverbLayer.minDistTarget = 0.0f;
			newReverbLayer.maxDistVel = 0.0f;
			newReverbLayer.minDistVel = 0.0f;
		}
		
		///ADD LAYER
		AudioReverbZone zone = (AudioReverbZone)gameObject.AddComponent("AudioReverbZone");
		zone.minDistance = startMin;
		zone.maxDistance = startMax;
		// The preset is assigned with the zone disabled and then re-enabled, the same sequence
		// ModifyReverbLayer uses.
		zone.enabled = false;
		zone.reverbPreset = preset;
		zone.enabled = true;
		newReverbLayer.id = ReverbPool.Count; //set this before you add to pool.
		ReverbPool.Add(newReverbLayer);
	}
	
	public void ModifyReverbLayer(string key, AudioReverbPreset preset, float targetMin, float targetMax,  float timeToTarget	)
	{
		int id = -1;
		for(int i =0; i < ReverbPool.Count; i ++)
		{
			ReverbLayer reverblayer = (ReverbLayer)ReverbPool[i];
			if(reverblayer.key == key)
			{
				id = i;
				break;
			}
		}
		
		if(id == -1)
			return;
		
		ReverbLayer modifyLayer = (ReverbLayer)ReverbPool[id];
		AudioReverbZone zone = GetComponents<AudioReverbZone>()[modifyLayer.id];
		if( preset != modifyLayer.preset)
		{
			zone.enabled = false;
			zone.reverbPreset = preset;
			zone.enabled = true;
		}
		
		// A zero or negative time applies the radii at once and stops any running change;
		// otherwise velocities come from the zone's current radii.
		if(timeToTarget <= 0.0f)
		{
			zone.minDistance = targetMin;
			zone.maxDistance = targetMax;
			modifyLayer.incToTarget = false;
		}
		else
		{
			modifyLayer.maxDistTarget = targetMax;
			modifyLayer.minDistTarget = targetMin;
			modifyLayer.maxDistVel = (targetMax - zone.maxDistance) / timeToTarget;
			modifyLayer.minDistVel = (targetMin - zone.minDistance) / timeToTarget;
			modifyLayer.incToTarget = true;
		}
	}
	
	public void RemoveReverbLayer(string key, bool fade, float timeToFade )
	{
		int id = -1;
		for(int i =0; i < ReverbPool.Count; i ++)
		{
			ReverbLayer reverblayer = (ReverbLayer)ReverbPool[i];
			if(reverblayer.key == key)
			{
				id = i;
				break;
			}
		}
		
		if(id == -1)
			return;
		
		ReverbLayer removeLayer = (ReverbLayer)ReverbPool[id];
		AudioReverbZone zone = GetComponents<AudioReverbZone>()[removeLayer.id];
		if(fade)
		{
			removeLayer.toRemove = true;
			removeLayer.maxDistTarget = 0.0f;
			removeLayer.minDistTarget = 0.0f;
			// Both radii reach 0 in timeToFade seconds, e.g. max 20 over 2 seconds gives -10 per
			// second.
			removeLayer.maxDistVel = -zone.maxDistance / timeToFade;
			removeLayer.minDistVel = -zone.minDistance / timeToFade;
			removeLayer.incToTarget = true;
		}
		else
		{
			// Radii and targets are both 0, so the next Update finds the target reached and
			// destroys the zone.
			removeLayer.maxDistTarget = 0.0f;
			removeLayer.minDistTarget = 0.0f;
			zone.minDistance = 0.0f;
			zone.maxDistance = 0.0f;
			removeLayer.minDistVel = 0.0f;
			removeLayer.toRemove = true;
			removeLayer.incToTarget = true;
		}
	}
}
