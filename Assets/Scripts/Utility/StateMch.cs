/*
 * Runs a state machine whose states are structs of Enter, Update, Exit and Message delegates.
 * Change or NextState only requests a state. Update runs the current state's Update, then, if
 * NextState differs, calls Exit on the old state and Enter on the new one and switches. Exceptions
 * from Initialize and Update callbacks are logged and not rethrown.
 */
using UnityEngine;
using System;

public class StateMch {
    public struct State {
		public FuncT Enter;
		public FuncT Update;
		public FuncT Exit;
        public MsgFuncT Message;
	}
	
	// state's functions types
	public delegate void          FuncT();
    public delegate void          MsgFuncT(Message m);

    public class Message
    {
        public int msgID;
        public object data;
    };

	private State _nullState;
    public State[] States;

    private State _CurState;

    public State NextState;

    protected State Global;

    private bool IsNeedChangeState()
    {
        // States are compared by their delegates, and Message is ignored. Two entries that share
        // Enter, Update and Exit count as the same state, so changing between them does nothing.
        return (NextState.Update != _CurState.Update || NextState.Enter != _CurState.Enter || NextState.Exit != _CurState.Exit);
    }


    public void Initialize()
    {
        // NextState is set to the same state, so the first Update does not trigger a transition.
        _CurState   = NextState = States[0];

        try {
            if (_CurState.Enter != null)
                _CurState.Enter();
        }
        catch (System.Exception e)
        { UnityEngine.Debug.LogException(e); }

    }

    public void Update()
    {
        try {
            if (_CurState.Update != null)
                _CurState.Update();
        }
        catch (System.Exception e)
        { UnityEngine.Debug.LogException(e); }

        if( IsNeedChangeState() )
        {
            try{
                if (_CurState.Exit != null)
                    _CurState.Exit();
            }
            catch (System.Exception e)
            { UnityEngine.Debug.LogException(e); }

            // Try to Set Next State .
            try
            {
                if (NextState.Enter != null)
                    NextState.Enter();
            }
            catch (System.Exception e)
            { UnityEngine.Debug.LogException(e); }
            // The switch happens even if Exit or Enter threw.
            _CurState = NextState;    
        }
    }

    public void SendMessage(Message msg)
    {
        // Messages go only to the current state, never to a pending NextState.
        if (_CurState.Message != null)
            _CurState.Message(msg);
    }

    public void Stop()
    {
		// Unlike in Update, an exception from Exit here is not caught.
		if (_CurState.Exit != null) _CurState.Exit() ;

        // The null state has no delegates, so Update does nothing until the state changes.
        _CurState = _nullState;
    }

    public void Change( int stateid )
    {
        // An id outside States throws IndexOutOfRangeException.
        NextState = States[stateid];
	}

    ~StateMch()
    {
    }

    /// <summary>
    /// (디버깅 / 로그 목적) 엔진의 업데이트 메소드가 위치한 스테이트 이름을 취득합니다.
    /// </summary>
    /// <returns><see langword="string"/>. 스테이트가 현재 위치한 업데이트 메소드의 이름을 반환합니다. 업데이트가 null이면 엔터가 반환됩니다. Enter도 Null이면 empty를 반환합니다.</returns>
    public string GetCurrStateName()
    {
        string output = string.Empty;
        if (_CurState.Update != null)
        {
            output = _CurState.Update.Method.Name;
        }
        else if (_CurState.Enter != null)
        {
            output = _CurState.Enter.Method.Name;
        }
        return output;
    }
}
