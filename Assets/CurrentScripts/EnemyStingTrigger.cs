/*
 * Plays a random sting clip as an ambient layer when this object comes into view and the enemy has
 * already seen the player. It then disables itself so the sting plays once until EnemyStinger
 * re-enables it.
 */
using UnityEngine;

public class EnemyStingTrigger : MonoBehaviour {

    public AudioClip[] AmbClipPool;
    private bool allowPlay;
    public AmbientSoundPlayer playerAmb;
    public EnemyAIScript enemyScript;
	
	// Use this for initialization
	void Start () {
        allowPlay = true;
        // An empty pool blocks playback, so PlayStinger never indexes an empty array.
        if (AmbClipPool.Length == 0) { allowPlay = false; }
        
	}
	
	// Update is called once per frame
	void Update () {
        
	}

    public void OnObjectInView()
    {
        if (allowPlay && enabled)
        {
            if (enemyScript._InGameSeenPlayer)
            {
				PlayStinger();
            }
			
        }
		
    }

	private void PlayStinger()
	{
	    int chosenClipIndex = UnityEngine.Random.Range(0, AmbClipPool.Length);
	    if (chosenClipIndex >= AmbClipPool.Length)
	        chosenClipIndex = AmbClipPool.Length - 1;
	    playerAmb.AddAmbientLayer("lookbackSting", 1.0f, null, AmbClipPool[chosenClipIndex], false);
		enabled = false;
	}
    
}
