/*
 * Each frame tests whether this object's position lies inside the main camera's frustum, and sends
 * OnObjectInView or OnObjectNotInView to its own components only when that state changes; no main
 * camera counts as out of view.
 */
using UnityEngine;

public class ObjectTriggerViewport : MonoBehaviour 
{
	private bool mInView = false;

	// Update is called once per frame
	void Update () 
	{
		bool inView = false;
		if(Camera.main != null)
		{
			inView = true;
			Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
			for(int i = 0; i < planes.Length; ++i)
			{
				if(!planes[i].GetSide(transform.position))
				{
					inView = false;
				}
			}
		}

		if(inView && !mInView)
		{
			mInView = true;
			SendMessage("OnObjectInView", SendMessageOptions.DontRequireReceiver);
		}
		else if(!inView && mInView)
		{
			mInView = false;
			SendMessage("OnObjectNotInView", SendMessageOptions.DontRequireReceiver);
		}
	}
}
