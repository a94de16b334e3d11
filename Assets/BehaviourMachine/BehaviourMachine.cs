/*
 * Drives a BehaviourMch tree from a Unity component. RunMachine stores the root node and a
 * continue-callback, and Runner walks the root's Run coroutine through a RunnerStep. In
 * FIXEDUPDATE mode each FixedUpdate starts a one-pass Runner unless a pass is still suspended. In
 * ASYNC mode RunMachine starts a single Runner that keeps looping while the callback returns true.
 */
using UnityEngine;
using System.Collections;

public class BehaviourMachine : MonoBehaviour {
    public BehaviourMch.Node _rootnode = null;
    ////// code about CallbackFuncT relative functions
    private BehaviourMch.CallbackFuncT _callback;
    public bool _InGameIsExecuting = false;
    public int _InGameTick = 0;
    public int _InGamePrevTick = 0;
    /// <summary>
    /// Counts physics ticks that arrived while a pass was still suspended, i.e. passes that spanned
    /// more than one FixedUpdate.
    /// </summary>
    public int _InGameNextFrameButNotCompleteCount = 0;
    public enum RunModeType{FIXEDUPDATE=0, ASYNC=1}
    public RunModeType RunMode = RunModeType.FIXEDUPDATE;

	private BehaviourMch _machine = new BehaviourMch();

    private IEnumerator Runner(){
        bool status = true;
        bool firstexecuted = false;
        // for fixed update, we have to break out!! or
        // the behaviour machine never stops
        while (_callback(status) && (!firstexecuted || RunMode == RunModeType.ASYNC)){
            BehaviourMch.RunnerStep runner = new BehaviourMch.RunnerStep(_rootnode.Run(), name);
            _InGameIsExecuting = true;
            firstexecuted = true;
            foreach(var wait in runner){ yield return wait; }
            status = runner.Failed ? false : runner.Result;
            _InGameIsExecuting = false;

            if(RunMode == RunModeType.ASYNC){
                yield return new WaitForSeconds(0.0f);
            }
        }
    }
    public void RunMachine(BehaviourMch.Node node, BehaviourMch.CallbackFuncT callback){
        _rootnode = node;
        _callback = callback;
        if(RunMode == RunModeType.ASYNC) { StartCoroutine(Runner()); }
    }

    void FixedUpdate(){
        ++_InGameTick;
        if(_InGameIsExecuting) ++_InGameNextFrameButNotCompleteCount;
        if(RunMode == RunModeType.FIXEDUPDATE && _rootnode != null && _callback != null && !_InGameIsExecuting){
            StartCoroutine(Runner());
        }
    }
}
