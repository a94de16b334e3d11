/*
 * Scales incoming damage and passes it by SendMessage to a Damage handler on the same GameObject,
 * and remembers a volume for later. When an OnHealthDead message arrives, it plays one random clip
 * from DestructSound at that remembered volume.
 */
using UnityEngine;

public class Destructible : MonoBehaviour
{
	
	public float DamageMultiplier = 1.0f;
	public AudioClip[] DestructSound;
	public float MaxRangeOfSound = 20.0f;
	
	
	void Start()
	{

		
	}
	
	void Update()
	{
				
	}
	
	
	public void ReceiveDamage(float dmg, float IfDeathVolume)
	{
		print(gameObject+" received dmg : "+dmg);
		// Stored before sending Damage, because the handler may report death at once and
		// OnHealthDead then needs this volume.
		DeathVol=IfDeathVolume;
		SendMessage("Damage", Mathf.RoundToInt(dmg * DamageMultiplier));
	}
	
	float DeathVol;
	void OnHealthDead()
	{
				
		if(DestructSound.Length==0)
			return;

		// Random.value can return exactly 1.0, which would make choice equal Length; the clamp
		// below keeps the index valid.
		int choice=(int)(Random.value*DestructSound.Length);
		if(choice>=DestructSound.Length)
			choice=DestructSound.Length-1;
		AudioClip randDestSound= DestructSound[choice];

		SoundEffectCreator.CreateSoundEffectEchoObject(false, transform.position, randDestSound, DeathVol, MaxRangeOfSound, false);
		
	}
}
