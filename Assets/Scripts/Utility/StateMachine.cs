/*
 * MonoBehaviour wrapper for a StateMch. Enabling the component enters States[0], each Update
 * records the current state's name and then ticks the machine, and disabling calls Stop. States
 * must hold at least one entry before the component is enabled.
 */
using UnityEngine;

public class StateMachine : MonoBehaviour {
    public       string   _InGameCurrStateName;
    public       StateMch _machine       =  new StateMch();

    #region Behaviour_Specific
    void Awake()
    {

    }

    void OnEnable()
    {
        _machine.Initialize();
    }

    void Start () {
	
	}
	
    public void Update () {
        // The name is read before the tick, so it shows the state at the start of the frame.
        _InGameCurrStateName = _machine.GetCurrStateName();
        _machine.Update();
	}

    void OnDisable() {
        _machine.Stop();
    }
    #endregion

    #region StateMachine Wrapper.
    public void StateMchChange(int stateid)
    {
        // The switch happens on the next Update, not right away.
        _machine.Change(stateid);
    }

    public void StateMchSendMessage(StateMch.Message msg)
    {
        _machine.SendMessage(msg);
    }

    #endregion

    #region Assessor..
    public StateMch.State[] StateMchStates
    {
        set {
            _machine.States = value;
        }
        get { 
            return _machine.States; 
        }
    }
    public StateMch.State StateMchNext
    {
        set {
            _machine.NextState = value;
        }
        get { return _machine.NextState; }
    }
    #endregion
}
