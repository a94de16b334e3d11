using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// Keeps the enemy mesh hidden and leaves MeshLingerObject copies of it when new echoes appear.
/// While a sustained echo is monitored, it shows the mesh itself instead.
/// </summary>
public class MeshLinger : MonoBehaviour 
{
	public EnemyController enemyController;
	private TypeOfCheck CheckType;

	private SkinnedMeshRenderer meshRender;
	private Animator meshAnimator;
	
	public float TimeOfLinger = 2.0f;
	public float SpawnInterval = 1.0f;

	public bool allowLinger;
	
	private bool isActive;
	private float spawnTime;

	public List<EchoEmitter> EchoMonitor = new List<EchoEmitter>();
	public List<GameObject> LingerList = new List<GameObject>();

	private bool isInSustained;
	
	private int refCount;
	
	/// <summary>
	/// The renderer may sit on this object or on a child; without one the script disables itself.
	/// The mesh starts hidden.
	/// </summary>
	void Start () 
	{
		meshRender = GetComponent<SkinnedMeshRenderer>();

		meshRender = (meshRender == null)? GetComponentInChildren<SkinnedMeshRenderer>():meshRender;
		if (meshRender == null)
		{
			enabled = false;
			return;
		}

		meshAnimator = GetComponent<Animator>();

		allowLinger = true;
		isActive = true;
		spawnTime = SpawnInterval;
		meshRender.enabled = false;
		
		isInSustained = false;

		// Without an enemyController nothing is checked, so Update never spawns a copy.
		if (enemyController != null)
		{
			CheckType = TypeOfCheck.Check_Enemy;
		}
		else
		{
			CheckType = TypeOfCheck.Check_Objects;
		}
	}
	
	void Update ()
	{
		//Check if EchoMonitor has empty echo, if yes, then removes it
		if(CheckType == TypeOfCheck.Check_Enemy) RemoveUnRefEcho();
		
		// At most one copy per frame, however many new echoes arrived. isActive is false while
		// sustained, so no copies are made then.
		if(isActive)
		{
			bool pass = false;
			
			if(CheckType == TypeOfCheck.Check_Enemy)
			{
				for(int i = 0; i < enemyController._InGameAllEchoTriggers.Count(); ++i)
				{
					EchoEmitter curEmitter = enemyController._InGameAllEchoTriggers[i];
					if(DetermineUniqueEcho(curEmitter))
					{
						//we try searching for echo in the EchoMonitor list.
						if(!isInSustained)
						{
							SearchForSustain();
						}
						
						pass = true;
					}
				}
			}
			
			if(pass)
			{
				CreateLingerObject();
			}
		}
	}
		
	/// <summary>
	/// Returns true only the first time an emitter is seen; null and already monitored emitters
	/// give false.
	/// </summary>
	bool DetermineUniqueEcho( EchoEmitter emitter)
	{
		if(emitter == null)
		{
			return false;
		}
		
		//Firstly we check for a unique echo by comparing it with the itemlist storing all
		//echoes seen by the camera.
		if(EchoMonitor.Contains(emitter))
		{
			return false;
		}
	    
		//If not, then we add it to the echomonitor list and return true signifying
		//a new unique echo.
		EchoMonitor.Add(emitter);
		return true;
	}
	
	/// <summary>
	/// Drops monitored emitters the enemy no longer lists, matched by instance ID. Removal waits
	/// until the scan ends so the indices stay valid.
	/// </summary>
	void RemoveUnRefEcho ()
	{
		ArrayList removeList = new ArrayList();
		
		int EchoMonitorSize 		= EchoMonitor.Count();
		int InGameAllEchoTriggerSize = enemyController._InGameAllEchoTriggers.Count();
		
		//Searches for emitters that is not found in enemyController.InGameAllEchoTriggers list, and marks them for deletion
		//Effect : Remove emitter that does not exist in enemy visible list
		for (int i = 0; i < EchoMonitorSize; ++i)
		{
			bool shouldRemove = true;
			
			for (int j = 0; j < InGameAllEchoTriggerSize; ++j)
			{
				if (EchoMonitor[i].GetInstanceID() == enemyController._InGameAllEchoTriggers[j].GetInstanceID())
				{
					//Emitter is valid.
					shouldRemove = false;
					break;
				}
			}
			
			if (shouldRemove)
			{
				removeList.Add(EchoMonitor[i]);
			}
		}
		
		//removing echoes that are marked for deletion and checks for sustained echo existence
		foreach(EchoEmitter emitter in removeList)
		{
			EchoMonitor.Remove(emitter);
		}	
		
		// A removed emitter may have been the sustained one, so the sustain state is evaluated
		// again.
		if(removeList.Count > 0)
		{
			SearchForSustain();
		}
		
		removeList.Clear();
	}
	
	
	//Removes expired echo in the EchoMonitor.
	void RemoveExpiredEcho()
	{
		// Collected first because removing from EchoMonitor inside its foreach would throw.
		ArrayList removeList = new ArrayList();
		
		//Adds finished emitters to a deletion list.
		foreach(EchoEmitter emitter in EchoMonitor)
		{
			if(emitter == null || !emitter.audio.isPlaying)
			{
				removeList.Add(emitter);
			}
		}
		
		//removing expired echoes.
		foreach(EchoEmitter emitter in removeList)
		{
			EchoMonitor.Remove(emitter);
		}	
		
		if(removeList.Count > 0)
		{
			SearchForSustain();
		}
		
		removeList.Clear();
	}
	
	void CreateLingerObject()
	{
		//=========================
		// Animation behaviour
		//=========================
		if (allowLinger == false)
		{
			// Only reached with allowLinger off: then no copy is left while the enemy walks or
			// runs, though other states still leave one.
			Animator animator = GetComponent<Animator>();

			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);

			if (info.IsName("Motion.Run") || info.IsName("Motion.Walk"))
			{
				//Enemy in walk and run mode does not produced linger.
				return;
			}
		}

		// Clones the whole object, this script included; the listed components are destroyed on
		// the copy, while its Animator and renderer stay.
		GameObject lingerObject = (GameObject)Instantiate(gameObject);
		lingerObject.name = gameObject.name + " Linger ";
		
		if(CheckType == TypeOfCheck.Check_Enemy)
		{
			Material objMat = lingerObject.GetComponentInChildren<SkinnedMeshRenderer>().materials[0];
			
			// The copy gets its own material: the outline takes the enemy's current alpha and the
			// base color becomes fully transparent.
			objMat = (Material)Instantiate(meshRender.materials[0]);
			objMat.SetFloat("_EchoEditOutline",meshRender.materials[0].color.a);
			objMat.color = new Color(objMat.color.r, objMat.color.g, objMat.color.b, 0.0f);
			lingerObject.GetComponentInChildren<SkinnedMeshRenderer>().material = objMat;
			
			Destroy(lingerObject.GetComponent<MeshLinger>());
			Destroy(lingerObject.GetComponent<EnemyAIScript>());
			Destroy(lingerObject.GetComponent<EnemyController>());
			Destroy(lingerObject.GetComponent<NavMeshAgent>());
			Destroy(lingerObject.GetComponent<AnimatorSound>());
			Destroy(lingerObject.GetComponent<BehaviourMachine>());
			Destroy(lingerObject.GetComponent<Waypoints>());
			Destroy(lingerObject.GetComponent<AudioSource>());
			Destroy(lingerObject.GetComponent<AffectByAudioSetting>());
			Destroy(lingerObject.GetComponent<EnemyStinger>());
			Destroy(lingerObject.GetComponent<ObjectTriggerViewport>());
			Destroy(lingerObject.GetComponent<EnemyStingTrigger>());
			
			MeshLingerObject lingerOBJ = lingerObject.AddComponent<MeshLingerObject>();
			
			lingerOBJ.LingerTime = TimeOfLinger;
			
			lingerOBJ.StartLingerTime = TimeOfLinger;
			lingerOBJ.StartAlpha = meshRender.materials[0].color.a;
			
			Animator enemyAnimator = GetComponent<Animator>();
			Animator lingerAnimator = lingerObject.GetComponent<Animator>();
			AnimatorStateInfo stateInfo = enemyAnimator.GetCurrentAnimatorStateInfo(0);
			// Starts the copy at the same point of the current loop. Example: a normalizedTime of
			// 2.3 plays from 0.3.
			lingerAnimator.Play(stateInfo.nameHash, 0, stateInfo.normalizedTime % 1.0f);

			lingerOBJ.lingerOwner = this;

			LingerList.Add(lingerObject);
		}
		
	}
		
	public void RemoveLingerReference(GameObject linger)
	{
		LingerList.Remove(linger);
	}
	
	public void KillAllLingers()
	{
		// Destroy only marks the objects, so the list can be walked first and cleared afterwards.
		foreach(GameObject linger in LingerList)
		{
			Destroy(linger);
		}
		
		LingerList.Clear();
	}
	
	/// <summary>
	/// Sustained means any monitored emitter has a SoundSourceEcho or a sustained SoundEchoPulse;
	/// the SoundEchoPulse lookup runs only when there is no SoundSourceEcho.
	/// </summary>
	void SearchForSustain()
	{
		bool foundSustain = false;
		
		for(int i = 0; i < EchoMonitor.Count; ++i)
		{
			EchoEmitter emitter = EchoMonitor[i];
			
			if(emitter)
			{
				if(emitter.gameObject.GetComponent<SoundSourceEcho>() != null || emitter.gameObject.GetComponent<SoundEchoPulse>().sustained)
				{
					foundSustain = true;
					break;
				}
			}
		}
		
		// Leaving sustain hides the mesh again and leaves one copy at its last pose; entering
		// sustain shows the mesh and stops new copies.
		if(isInSustained && !foundSustain)
		{
			isInSustained = false;
			isActive = true;
			meshRender.enabled = false;
			CreateLingerObject();
		}
		else if(!isInSustained && foundSustain)
		{
			isInSustained = true;
			isActive = false;
			meshRender.enabled = true;
		}
	}
}
