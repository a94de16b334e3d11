using System;
using System.Linq;

using UnityEngine;

/// <summary> Creates traits when the emitter goes out of range
/// 
public class EchoEmitCreateTrailBhvr :  MonoBehaviour {

    /// <summary> This is the last trail created in Start()
    public GameObject _InGameLastTrailObj;
    public EchoEmitter _InGameLastTrail;

	private EchoEmitter self;

	// Use this for initialization

    

	void Start () {

        // Without an EchoEmitter this component disables itself, so FixedUpdate never runs.
        self = GetComponent<EchoEmitter>();
        if (self == null)
        {
            Debug.LogError("EchoEmitter not found");
            enabled = false;
            return;
        }


	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	 void FixedUpdate () {
        
        // No trails are created while the echo-off timer is running.
        if (EchoMgmt.Instance.OffEchoTimeLeft > 0.0f)
        {
            return;
        }

      // The first trail is created on the first fixed step that gets past the timer check.
      if(this._InGameLastTrailObj == null){

      

           _InGameLastTrailObj = EchoLogic.CreateEchoTrail(self);
            
        _InGameLastTrail = this._InGameLastTrailObj.GetComponent<EchoEmitter>();
      }

        // A moving emitter starts a new trail once its last range exceeds its current range. A
        // still one grows the last trail's range instead and never shrinks it.
        if (self.IsMovingSound)
        {
            if (self._InGameLastRange > self.Range)
            {
                _InGameLastTrailObj = EchoLogic.CreateEchoTrail(self);
                _InGameLastTrail = this._InGameLastTrailObj.GetComponent<EchoEmitter>();
            }
        }
        else
        {
            _InGameLastTrail.Range = Mathf.Max(_InGameLastTrail.Range, self.Range);
        }
    }
}
