/*
 * When an object carrying GameInput enters, fades all ambience over fadeTime and stops the audio
 * on the object named Enemy. It also disables that object's sting, stinger and viewport-trigger
 * components, then destroys this trigger so it acts once.
 */
using UnityEngine;

public class FadeAllAmbience : MonoBehaviour {

    public float fadeTime = 2.0f;

    // Use this for initialization
    void Start()
    {

    }

    void OnTriggerEnter(Collider col)
    {
        GameInput gi = col.gameObject.GetComponent<GameInput>();
        if (gi)
        {
            AmbientSoundPlayer amb = gi.GetComponentInChildren<AmbientSoundPlayer>();
            amb.FadeOutAllAmbience(fadeTime);
            var enemy = GameObject.Find("Enemy");
            enemy.audio.Stop();
            enemy.GetComponent<EnemyStingTrigger>().enabled = false;
            enemy.GetComponent<EnemyStinger>().enabled = false;
            enemy.GetComponent<ObjectTriggerViewport>().enabled = false;
            Destroy(gameObject);

        }
    }
    
}
