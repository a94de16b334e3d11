/*
 * Fades the outline of a linger copy over StartLingerTime seconds, then removes the copy from its
 * owner's list and destroys it. The creating MeshLinger sets lingerOwner, both times and
 * StartAlpha when it adds this component.
 */
using UnityEngine;

public class MeshLingerObject : MonoBehaviour 
{
	public float StartLingerTime;
	public float LingerTime;
	
	private SkinnedMeshRenderer meshRender;
	private Material objMat;
	public float StartAlpha;
	
	public MeshLinger lingerOwner;
	
	// Use this for initialization
	void Start () 
	{
		meshRender = GetComponentInChildren<SkinnedMeshRenderer>();
		meshRender.enabled = true;
		
		GetComponent<Animator>().StartPlayback();
		
		objMat = meshRender.materials[0];
	}
	
	void Update () 
	{
		LingerTime -= Time.deltaTime;
		// The intensity falls linearly. For example, a StartAlpha of 1, a start time of 2 s and
		// 0.5 s left give 0.25.
		objMat.SetFloat("_OutlineMaxIntensity",StartAlpha * (LingerTime/StartLingerTime));
		
		if(LingerTime <= 0)
		{
			lingerOwner.RemoveLingerReference(gameObject);
			Destroy(gameObject);
		}
	}
}
