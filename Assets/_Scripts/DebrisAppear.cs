/*
 * Moves this GameObject to one fixed world position whenever PutInDebris is called.
 */
using UnityEngine;

public class DebrisAppear : MonoBehaviour
{
	
	void Start()
	{

	}

	void Update()
	{

	}

	public void PutInDebris()
	{
		transform.position = new Vector3 (10.95f, 2.21f, 2.61f);
	}
}
