/*
 * Holds up to MaxNumberInventory objects in fixed slots, with a counter of filled slots that every
 * add and remove keeps in step; the slot array is sized in Start, so the maximum must be set
 * before then.
 */
using UnityEngine;
/// <summary>
/// Class represent the inventory
/// </summary>
public class Inventory : MonoBehaviour {

	public GameObject[] InventoryList;
    private int NumberObjInInventory;  // the current number of objects in inventory
    private bool OpenInventory;
    public int MaxNumberInventory = 5;

	// Use this for initialization
	void Start () {
        InventoryList = new GameObject[MaxNumberInventory];
	}
	
	// Update is called once per frame
	void Update () {
        
	}

    public bool AddToInventory(GameObject obj)
    {
        if (!AllowToAddObject(obj))
        {
            return false;
        }
        else
        {
            // Fills the first empty slot, e.g. slots [a, null, b] put obj at index 1.
            for (int i = 0; i < InventoryList.Length; i++)
            {
                if (InventoryList[i] == null)
                {
                    NumberObjInInventory++;
					InventoryList[i] = obj;
					break;
                }
            }
            
            return true;
        }
    }
	
	public GameObject RemoveInventoryFromPosition(int index)
	{
		// Indices at or past the maximum return null; an empty slot also returns null and leaves
		// the count unchanged.
		if (index >= MaxNumberInventory)
		{
			return null;
		}
		
		if (InventoryList[index] != null)
		 {
		 	GameObject tmp = InventoryList[index];
		 	InventoryList[index] = null;
		 	NumberObjInInventory--;
    		return tmp;
		 }
		 return null;
	}

    public GameObject AddToInventoryAtPosition(GameObject obj, int index)
    {
        if (index >= MaxNumberInventory)
        {
            return null;
        }
        
        GameObject ret = null;
        // Replacing an occupied slot returns the old object and keeps the count, since the number
        // of filled slots does not change.
        if (InventoryList[index] != null)
        {
            ret = InventoryList[index];
            InventoryList[index] = obj;
        }
        else
        {
            InventoryList[index] = obj;
            NumberObjInInventory++;
        }
        return ret;
    }

    public bool AllowToAddObject(GameObject obj)
    {
        if (NumberObjInInventory < MaxNumberInventory)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void ActivateInventory(bool state)
    {
        OpenInventory = state;
    }
}
