using UnityEngine;

public class FloorTypeObject : MonoBehaviour {

    public FloorType TypeofFloor; //The type of echos this floor produces
    
	
	// Use this for initialization
	void Start () 
    {
		
	}
	
    /// <summary>
    /// Returns the TypeofFloor set on this object; nothing here changes it at runtime.
    /// </summary>
    public FloorType GetTypeOfFloor()
    {
        return TypeofFloor;
    }
}
