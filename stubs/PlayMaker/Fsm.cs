// Stand-in for PlayMaker (HutongGames.PlayMaker and PlayMakerFSM): states of actions, variables, and transitions on events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class FsmEvent
    {
        public static readonly FsmEvent Finished = new FsmEvent("FINISHED");

        public FsmEvent(string name) { Name = name; }

        public string Name { get; private set; }
    }

    public class NamedVariable
    {
        public string Name { get; set; }
    }

    public class FsmObject : NamedVariable
    {
        public UnityEngine.Object Value { get; set; }
    }

    public class FsmString : NamedVariable
    {
        public string Value { get; set; }
    }

    public class FsmVariables
    {
        public FsmObject[] ObjectVariables { get; set; } = new FsmObject[0];
        public FsmString[] StringVariables { get; set; } = new FsmString[0];

        public FsmObject GetFsmObject(string name) { return ObjectVariables.FirstOrDefault(v => v.Name == name); }
    }

    public class FsmTransition
    {
        public FsmEvent FsmEvent { get; set; }
        public string ToState { get; set; }
    }

    public class FsmState
    {
        public string Name { get; set; }
        public FsmStateAction[] Actions { get; set; } = new FsmStateAction[0];
        public FsmTransition[] Transitions { get; set; } = new FsmTransition[0];
    }

    public class Fsm
    {
        private FsmEvent _pending;

        public FsmState[] States { get; set; } = new FsmState[0];
        public string StartState { get; set; }
        public FsmVariables Variables { get; } = new FsmVariables();
        public FsmState ActiveState { get; private set; }
        public string ActiveStateName { get { return ActiveState != null ? ActiveState.Name : null; } }
        public GameObject GameObject { get; internal set; }

        /// <summary>Sends an event: the active state's transition on it is taken once the running action returns.</summary>
        public void Event(FsmEvent fsmEvent)
        {
            if (fsmEvent != null) _pending = fsmEvent;
        }

        internal void Start()
        {
            foreach (var action in States.SelectMany(s => s.Actions))
            {
                action.Fsm = this;
                action.Owner = GameObject;
                action.Awake();
            }
            Enter(States.First(s => s.Name == StartState));
        }

        private void Enter(FsmState state)
        {
            ActiveState = state;
            _pending = null;
            foreach (var action in state.Actions) action.Finished = false;
            foreach (var action in state.Actions)
            {
                action.OnEnter();
                if (_pending != null) break;
            }
            Settle();
        }

        internal void Update()
        {
            if (ActiveState == null) return;
            foreach (var action in ActiveState.Actions.Where(a => !a.Finished))
            {
                action.OnUpdate();
                if (_pending != null) break;
            }
            Settle();
        }

        // Takes the pending event's transition, or FINISHED once every action of the state has finished.
        private void Settle()
        {
            var fsmEvent = _pending ?? (ActiveState.Actions.All(a => a.Finished) ? FsmEvent.Finished : null);
            _pending = null;
            // Only the active state's own transitions are searched, because this stub has none of
            // PlayMaker's global transitions; an event with no matching transition in the active
            // state is dropped.
            var transition = fsmEvent == null ? null : ActiveState.Transitions.FirstOrDefault(t => t.FsmEvent.Name == fsmEvent.Name);
            if (transition != null) Enter(States.First(s => s.Name == transition.ToState));
        }
    }

    public abstract class FsmStateAction
    {
        public Fsm Fsm { get; internal set; }
        public GameObject Owner { get; internal set; }
        public bool Finished { get; internal set; }

        public virtual void Awake() { }
        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public void Finish() { Finished = true; }
    }

    public enum UIHint { None, Variable }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionCategoryAttribute : Attribute { public ActionCategoryAttribute(string category) { } }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string text) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class UIHintAttribute : Attribute { public UIHintAttribute(UIHint hint) { } }
}

/// <summary>The component that runs an FSM: it enters the start state on Start and updates the active state each frame.</summary>
public class PlayMakerFSM : MonoBehaviour
{
    public HutongGames.PlayMaker.Fsm Fsm { get; } = new HutongGames.PlayMaker.Fsm();

    private void Start()
    {
        Fsm.GameObject = gameObject;
        Fsm.Start();
    }

    private void Update()
    {
        Fsm.Update();
    }
}
