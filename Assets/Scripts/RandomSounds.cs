/*
 * Plays clips picked at random from a pool, one at a time, with a random pause after each clip
 * ends. Nothing plays until BeginRandomSounds picks the first clip and delay. Update counts the
 * delay down only while no clip is playing.
 */
using UnityEngine;

public class RandomSounds : MonoBehaviour {

	public AudioClip[] AudioPool;
	public float MaxDelayBetweenClipSec = 10.0f;
	
	private bool Active = false;
	
	private int mNextID;
	private float mCurrentDelay;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	    if (Active == false)
            return;
			
	    if (!audio.isPlaying)
	    {
	        mCurrentDelay -= Time.deltaTime;
	        // An empty pool leaves mNextID at -1, so nothing ever plays.
	        if (mCurrentDelay <= 0 && mNextID >= 0)
	        {
	            audio.clip = AudioPool[mNextID];
	            audio.Play();
	
	            mNextID = GetRandomID();
	            mCurrentDelay = GetRandomDelayTime();
	        }
	    }
	    else
	    {
	    }
	}
	
	
	private float GetRandomDelayTime()
	{
	    return Random.Range(0.0f, 1.0f) * MaxDelayBetweenClipSec;
	}
	
	public void BeginRandomSounds()
	{
	    mNextID = GetRandomID();
	    mCurrentDelay = GetRandomDelayTime();
	    Active = true;
	}
	
	public void StopRandomSounds()
	{
	    audio.Stop();
	    Active = false;
	}
	
	
	
	private int GetRandomID()
	{
	    int upper = AudioPool.Length;
	    if (upper == 0)
	        return -1;
	        
	    int id = (int)(Random.Range(0.0f, 1.0f) * upper);
	    // Random.Range can return exactly 1.0, so with 3 clips the index could be 3; it is clamped
	    // to 2.
	    if (id >= upper)
	        id = upper - 1;
	    
	    return id;
	}
}
