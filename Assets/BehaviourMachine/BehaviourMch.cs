/*
 * Defines a small coroutine-based behaviour tree. A Node's Run is an IEnumerator that may yield
 * Unity YieldInstructions to wait and ends by yielding a bool result. RunnerStep wraps such an
 * enumerator: it forwards real waits to its caller, skips NoWaitYield markers and captures the
 * final bool. Composite nodes (selector, sequence, delegate, trigger) run their children through
 * RunnerStep and report a result of their own in Result and a signed Weight. Static factory
 * methods build trees declaratively, and CallbackFuncT is the check BehaviourMachine makes between
 * passes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// Why this is a nested class?
// to make sure it is not referenced with other same name class!
public class BehaviourMch {

	/// <summary>
	/// Marker yields: RunnerStep.MoveNext advances past any NoWaitYield, DefaultYield included, so
	/// these never reach Unity as a frame wait.
	/// </summary>
	public class NoWaitYield : YieldInstruction { }
	public class DefaultYield : NoWaitYield    { }
	const float YIELDWAITSECS = 0.0f;
	const int PASSCOLOR = 255;
	const int FAILCOLOR = -255;
	const float DRAGPOWER = 0.1f;

	public class Node {
		// report back value
		public bool Result = false;
        // Log Monitor
        public int Visits = 0;
        /// <summary>
        /// UpdateStats sets this to PASSCOLOR (255) after a true result or FAILCOLOR (-255) after a
        /// false one.
        /// </summary>
        public float Weight = 0.0f; // Update in UpdateStats Override

        // override the node name
        public virtual string name {get{ return GetType().ToString();}}

        /// <summary>
        /// Default leaf: it succeeds in a single step, so RunnerStep reads true without any wait.
        /// </summary>
        public virtual IEnumerator Run(){
            ++Visits;
            Result = true;
            yield return Result;
        }

        // debug
        public override string ToString(){
            return string.Format ("{0} ({1},{2})", name, Result, Visits);
        }

        // object convert
        protected void UpdateStats(object r){
            try{
                Result = (bool)r;
                Weight = Result? PASSCOLOR : FAILCOLOR;
            }catch{}
        }
	}

    /// <summary>
    /// Enumerates one node's coroutine for a caller's foreach. Each item it yields is a
    /// YieldInstruction to pass on to Unity. Once enumeration stops, Result holds the node's bool,
    /// and Failed tells whether the run ended by exception, by a non-bool final value or by ending
    /// on a wait.
    /// </summary>
    public class RunnerStep : IEnumerator, IEnumerable {

        public bool Result = false;
        public bool Failed = false;

        private IEnumerator _iter;
        public RunnerStep(IEnumerator iter, string name_) {
            name = iter.ToString();
            name = name_;
            _iter = iter;
            Failed = false;
        }

        public string name {get;private set; }
        public object Current {
            get {
                return _iter.Current;
            }
        }

        /// <summary>
        /// Advances at least once and keeps advancing while the current value is a NoWaitYield. An
        /// exception from the wrapped coroutine is logged and stops enumeration with Failed set.
        /// </summary>
        public bool MoveNext(){
            bool hasNext;
            do {
                try {
                    hasNext = _iter.MoveNext();
                } catch(Exception e) {
                    Debug.LogException(e);
                    Failed = true;
                    return false;
                }
            } while(_iter.Current is NoWaitYield);

            // A real wait such as WaitForSeconds is handed out by returning true. If the coroutine
            // already ended on it, no bool result exists, so the step fails.
            if(_iter.Current is YieldInstruction) {
                if(!hasNext) {
                    Failed = true;
                    return hasNext;
                }
                return true;
            }
            // Any other value ends the step and must be a bool. A child finishing with yield
            // return true gives Result true, while null or an int fails the cast, is logged with
            // the node name, and leaves Result false.
            try {
                Result = (bool)_iter.Current;
            } catch(Exception e) {
                Debug.LogException(new Exception(name, e));
                Failed = true;
                Result = false;
            }
            return false;
        }

        public void Reset() {_iter.Reset();}

        /// <summary>
        /// Returning itself lets the step go straight into foreach, so each RunnerStep can be
        /// enumerated only once.
        /// </summary>
        public IEnumerator GetEnumerator(){ return this;}
    }

    public delegate IEnumerator FuncType();
    public class FuncNode : Node {
        // for the most standard node usage!!
       	public FuncType _call;
        public  FuncNode(FuncType f){_call = f;}

        public override string name{get{return _call.Method.Name;}}

        /// <summary>
        /// Runs the user coroutine as a nested step and forwards its waits. It then records the
        /// result and yields false on failure, or else the coroutine's final value, which the
        /// enclosing RunnerStep takes as this node's result.
        /// </summary>
        public override IEnumerator Run(){
            ++Visits;
            RunnerStep runner = new RunnerStep(_call(), name);
            foreach(var wait in runner){yield return wait;}
            UpdateStats (runner.Result);
            yield return runner.Failed? false : (object)runner.Current;
        }
	}

    public class NodeContainer : Node {
        public Node[] _nodearray;
    }


    // Array of nodes
    // We provide these functions only for reference
    // we believe you may found what you really want
    // a declarative way to use
    // traversal interator holder
    public class NodeArray : NodeContainer {

        /// <summary>
        /// Hooks that make Run a template. Start and next fetch a child through an out parameter,
        /// cond decides whether to keep looping, and break can end early after a child; derived
        /// nodes swap in their own break rule.
        /// </summary>
        public delegate void NodeIterGetFuncT(out Node w);
        protected NodeIterGetFuncT _loopstart, _loopnext;
        public delegate bool LoopCondFuncT();
        protected LoopCondFuncT _loopcond, _loopbreak;

        /// <summary>
        /// Holds the last child's result as a boxed bool and is what Run reports; it stays null
        /// when no child has run.
        /// </summary>
        public object _result = null;
        protected IEnumerator _loopiterator;
        protected Node _loopcurrent = null;
        protected bool _loopcontinue = true;

        public NodeArray(){
            _loopstart  = LoopDefStart;
            _loopnext   = LoopDefNext;
            _loopcond   = LoopDefCond;
            _loopbreak  = LoopDefBreak;
        }

        protected bool LoopDefCond(){ return _loopcontinue; }
        protected bool LoopDefBreak(){ return false; }
        /// <summary>
        /// The out parameter first gets _loopcurrent, so it is assigned even when the array is
        /// empty and the loop condition is false straight away.
        /// </summary>
        protected void LoopDefStart(out Node curr){
            curr = _loopcurrent;
            _loopiterator = _nodearray.GetEnumerator();
            _loopcontinue = _loopiterator.MoveNext();
            if(_loopcontinue){
                curr = (Node)_loopiterator.Current;
            }
        }
        protected void LoopDefNext(out Node curr){
            curr = _loopcurrent;
            _loopcontinue = _loopiterator.MoveNext();
            if(_loopcontinue){
                curr = (Node)_loopiterator.Current;
            }
        }

        /// <summary>
        /// Runs children in order, one RunnerStep each. After every child, the DefaultYield is
        /// swallowed by the caller's RunnerStep and the break hook is checked before the next child
        /// is fetched. Example, Sequence(a, b, c) where b returns false: a runs, b runs, the break
        /// fires, c is skipped and the node yields false.
        /// </summary>
        public override IEnumerator Run(){
            ++Visits;
            Node curr;
            _loopstart(out curr);
            while (_loopcond()) {
                RunnerStep runner = new RunnerStep(curr.Run(), name);
                foreach(var wait in runner){yield return wait;}
                _result = runner.Result;
                yield return new DefaultYield();
                if (_loopbreak()){ break;}
                _loopnext(out curr);
            }
            UpdateStats (_result);
            yield return _result;
        }
    }

    // Selector == OR
    public class SelectorNode : NodeArray {
        public  SelectorNode(params Node[] nodes) {
            _loopbreak = SelectorLoopBreak;
            _nodearray = nodes;
        }
        /// <summary>
        /// Stops at the first child that succeeds, so the selector yields true if any child passed
        /// and false only when every child failed.
        /// </summary>
        private bool SelectorLoopBreak(){ return (bool) _result == true ? true : false; }
    }
    // Sequence == AND
    public class SequenceNode : NodeArray {
        public SequenceNode(params Node[] nodes) {
            _loopbreak = SequenceLoopBreak;
            _nodearray = nodes;
        }
        /// <summary>
        /// Stops at the first failing child, so the sequence yields true only after every child
        /// passed.
        /// </summary>
        private bool SequenceLoopBreak(){ return (bool) _result == false ? true : false; }
    }

    public class DelegateNode : NodeContainer {
        /// <summary>
        /// The delegate sets the node's own result and whether the child runs. The child's result
        /// is never used, so the node yields the delegate's value even if the child fails.
        /// </summary>
        public delegate void FuncT(out bool _return, out bool _executechild);
        private FuncT _delegate;

        public DelegateNode(FuncT func_, Node child_){
            _delegate = func_;
            _nodearray = new Node[]{child_};
        }

        public override string name {get{return _delegate.Method.Name;}}

        public override IEnumerator Run(){
            ++Visits;
            Node _child = _nodearray[0];

            bool parent; bool exec;
            _delegate(out parent, out exec);
            if(exec){
                RunnerStep runner = new RunnerStep(_child.Run(), name);
                foreach(var wait in runner){yield return wait;}
            }
            yield return parent;
        }
    }

    public class TriggerNode : NodeContainer {
        public Func<bool> _callback;
        public bool _lastStatus;
        /// <summary>
        /// Slot 0 holds toggleOff and slot 1 holds toggleOn. _lastStatus starts false, so a false
        /// status on the first run triggers nothing.
        /// </summary>
        public TriggerNode(Func<bool> callback, Node toggleOn, Node toggleOff){
            _callback = callback;
            _nodearray= new Node[]{toggleOff, toggleOn};
            _lastStatus = false;
        }
        public override string name {get{return _callback.Method.Name;}}
        public override string ToString(){
            return string.Format ("Trigger watch:{0}={1} ({2})", _callback.Method.Name, Result, Visits);
        }

        public override IEnumerator Run(){
            ++Visits;
            bool status = _callback();
            // A branch runs only when the status changes: false to true runs toggleOn, true to
            // false runs toggleOff, and no change runs neither. The node always yields the current
            // status, not the branch's result.
            if(status != _lastStatus){
                Node toggle = status ? _nodearray[1] : _nodearray[0];
                RunnerStep runner = new RunnerStep(toggle.Run (), name);
                foreach(var wait in runner){yield return wait;}
                _lastStatus = status;
                Result = status;
            }
            UpdateStats (status);
            yield return status;
        }
    }

    ////// functional warppers
    public static FuncNode Func(FuncType f){ return new FuncNode(f);}
    public static SelectorNode Selector(params Node[] nodes){ return new SelectorNode(nodes);}
    public static SequenceNode Sequence(params Node[] nodes){ return new SequenceNode(nodes);}
    public static DelegateNode Delegate(DelegateNode.FuncT func_, Node child_){return new DelegateNode(func_, child_);}
	public static TriggerNode Trigger(Func<bool> callback, Node toggleOn, Node toggleOff){ return new TriggerNode(callback, toggleOn, toggleOff); }
    public static TriggerNode Trigger(Func<bool> callback, FuncType toggleOn, FuncType toggleOff){ return new TriggerNode(callback, Func(toggleOn), Func(toggleOff)); }
    /// <summary>
    /// The off branch is a plain Node, which just passes, so only the change to true does any work.
    /// </summary>
    public static TriggerNode TriggerOn(Func<bool> callback, FuncType toggleOn){ return new TriggerNode(callback, Func(toggleOn), new Node()); }

    ////// helper for node children
    public static void DelegateAlwaysRunAndPass(out bool ret, out bool run){ret =run = true;}

    ////// Helper of node children or tree
    public static Node EmptyPass() {return new Node();}
    /// <summary>
    /// Both this and EmptyPass return a base Node, which succeeds at once.
    /// </summary>
    public static Node EmptyNode(){return new Node();}

    ////// delegate types
    public delegate bool CallbackFuncT(bool b);
}
