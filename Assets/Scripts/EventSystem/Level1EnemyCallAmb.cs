/*
 * Adds or removes one named ambient layer on the scene's AmbientSoundPlayer when the object comes
 * into view, then disables itself; if the scene has no such player, it disables itself at Start.
 */
using UnityEngine;

public class Level1EnemyCallAmb : MonoBehaviour {

    private AmbientSoundPlayer AmbPlayer;
	
	public string key;
	public bool AddLayer;
	public float volume;
	public AudioClip clipStart;
	public AudioClip clipLoop;
	
	public bool loop;
	public bool FadeOut;
	public float TimeFadeOut;
	// Use this for initialization
	void Start () {
        AmbPlayer = (AmbientSoundPlayer)FindObjectOfType(typeof(AmbientSoundPlayer));
        if (!AmbPlayer)
        {
        	enabled = false;
        	return ;
        }
	}
	
	public void OnObjectInView()
	{
		if (AddLayer)
		{
			AmbPlayer.AddAmbientLayer(key, volume, clipStart, clipLoop, loop);
		}
		else
		{
			AmbPlayer.RemoveAmbientLayer(key, FadeOut, TimeFadeOut);
		}
		enabled = false;
	}
}
