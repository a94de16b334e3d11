/*
 * Keeps a live list of objects inside this trigger for other scripts to poll, and passes each
 * entry to the EnterCallback that a subscriber registers; the array copy is refreshed only while
 * the object is selected in the editor.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventBoxTrigger : MonoBehaviour {
    public delegate void CallbackT(Collider other);
    public CallbackT EnterCallback;
    
    public string[] _InGameLinked;
	public List<GameObject> _InGameInside;
	public GameObject[] _InGameCurrInside;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
    void OnTriggerEnter(Collider other) {
        _InGameInside.Add(other.gameObject);
    	EnterCallback(other);
    }

    
    void OnTriggerExit(Collider other) {
        _InGameInside.Remove(other.gameObject);
    }

    void OnDrawGizmosSelected() {
    	_InGameCurrInside = _InGameInside.ToArray();
    }
}
