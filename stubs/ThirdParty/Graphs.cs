// Stand-ins for Behavior Designer (BehaviorDesigner.Runtime), FlowCanvas, NodeCanvas and ParadoxNotion:
// the task, node and blackboard bases the game's tasks and nodes derive from, with small hosts that
// tick a task tree, read node ports and check conditions. Also Cinemachine, Ballistics, Rewired input
// and an FMOD emitter. Written from the callers, not the vendors' code.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ParadoxNotion { public static class ReflectionTools { } }
namespace ParadoxNotion.Design
{
    public class CategoryAttribute : Attribute { public CategoryAttribute(string c) { } }
    public class DescriptionAttribute : Attribute { public DescriptionAttribute(string d) { } }
    public class NameAttribute : Attribute { public NameAttribute(string n, int priority = 0) { } }
    public class ExposeAsDefinitionAttribute : Attribute { }
}

namespace BehaviorDesigner.Runtime
{
    public abstract class SharedVariable { public abstract object GetValue(); }
    public class SharedVariable<T> : SharedVariable
    {
        protected T mValue;
        public T Value { get => mValue; set => mValue = value; }
        public override object GetValue() => mValue;
    }
    public class SharedBool : SharedVariable<bool> { public static implicit operator SharedBool(bool v) => new SharedBool { mValue = v }; }
    public class SharedFloat : SharedVariable<float> { public static implicit operator SharedFloat(float v) => new SharedFloat { mValue = v }; }
    public class SharedVector3 : SharedVariable<Vector3> { public static implicit operator SharedVector3(Vector3 v) => new SharedVector3 { mValue = v }; }
    public class SharedGameObject : SharedVariable<GameObject> { public static implicit operator SharedGameObject(GameObject v) => new SharedGameObject { mValue = v }; }
    public class ExternalBehaviorTree : UnityEngine.Object { public Tasks.Task RootTask; }

    /// <summary>Host: ticks its root task each Update, as the tree runner does.</summary>
    public class BehaviorTree : MonoBehaviour
    {
        public Tasks.Task RootTask;
        public Tasks.TaskStatus LastStatus;
        /// <summary>
        /// The root is ticked on every Update, even after it returns Success or Failure, so a
        /// finished tree starts over on the next frame. Behavior Designer instead stops a finished
        /// tree unless it is set to restart when complete.
        /// </summary>
        public void Update() { if (RootTask != null) LastStatus = RootTask.Tick(gameObject); }
    }
}

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus { Inactive, Failure, Success, Running }
    public class TaskCategoryAttribute : Attribute { public TaskCategoryAttribute(string c) { } }
    public class TaskIconAttribute : Attribute { public TaskIconAttribute(string i) { } }
    public class TaskDescriptionAttribute : Attribute { public TaskDescriptionAttribute(string d) { } }

    public abstract class Task
    {
        public GameObject gameObject;
        public Transform transform => gameObject != null ? gameObject.transform : null;
        private bool awoken, running;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public virtual void OnAwake() { }
        public virtual void OnStart() { }
        public virtual TaskStatus OnUpdate() => TaskStatus.Success;
        public virtual void OnEnd() { }
        /// <summary>One tick: OnAwake once, OnStart when (re)entered, OnUpdate, and OnEnd when it stops running.</summary>
        public TaskStatus Tick(GameObject owner)
        {
            gameObject = owner;
            if (!awoken) { awoken = true; OnAwake(); }
            if (!running) { running = true; OnStart(); }
            var status = OnUpdate();
            if (status != TaskStatus.Running) { running = false; OnEnd(); }
            return status;
        }
    }
    public abstract class Conditional : Task { }
    public abstract class Action : Task { }
    public abstract class ParentTask : Task { public List<Task> Children = new List<Task>(); }
    /// <summary>Runs children in order until one fails or is still running.</summary>
    public class Sequence : ParentTask
    {
        public override TaskStatus OnUpdate()
        {
            foreach (var child in Children)
            {
                var s = child.Tick(gameObject);
                if (s != TaskStatus.Success) return s;
            }
            return TaskStatus.Success;
        }
    }
}

namespace NodeCanvas.Framework
{
    public class Variable { public string name; public Type varType; public object value; }
    public class Blackboard
    {
        public Dictionary<string, Variable> variables = new Dictionary<string, Variable>();
        public Variable AddVariable(string name, Type type) => variables[name] = new Variable { name = name, varType = type, value = type.IsValueType ? Activator.CreateInstance(type) : null };
        public Variable SetValue(string name, object value)
        {
            if (!variables.TryGetValue(name, out var v)) v = AddVariable(name, value?.GetType() ?? typeof(object));
            v.value = value;
            return v;
        }
        public T GetValue<T>(string name) => variables.TryGetValue(name, out var v) && v.value is T t ? t : default;
    }
    public abstract class ConditionTask
    {
        public Component agent;
        protected abstract bool OnCheck();
        public bool CheckCondition(Component agent) { this.agent = agent; return OnCheck(); }
    }
}
namespace NodeCanvas.StateMachines { public class FSMOwner : MonoBehaviour { } }
namespace NodeCanvas.DialogueTrees.UI.Examples { public class DialogueUGUI : MonoBehaviour { public static bool DialogueActive; } }

namespace FlowCanvas
{
    public struct Flow { }
    public delegate void FlowHandler(Flow f);
    public class ValueInput<T> { public Func<T> source = () => default; public T value => source(); }
    public class FlowOutput { public FlowHandler target; public void Call(Flow f) => target?.Invoke(f); }

    /// <summary>A node with named ports; the graph host binds inputs, calls flow inputs and reads outputs.</summary>
    public abstract class FlowNode
    {
        public readonly Dictionary<string, object> Inputs = new Dictionary<string, object>();
        public readonly Dictionary<string, Delegate> Outputs = new Dictionary<string, Delegate>();
        public readonly Dictionary<string, FlowOutput> FlowOutputs = new Dictionary<string, FlowOutput>();
        public readonly Dictionary<string, FlowHandler> FlowInputs = new Dictionary<string, FlowHandler>();
        protected virtual void RegisterPorts() { }
        public void Register() => RegisterPorts();
        public ValueInput<T> AddValueInput<T>(string name, string id = "") { var p = new ValueInput<T>(); Inputs[name] = p; return p; }
        public void AddValueOutput<T>(string name, Func<T> getter, string id = "") => Outputs[name] = getter;
        public FlowOutput AddFlowOutput(string name, string id = "") => FlowOutputs[name] = new FlowOutput();
        public void AddFlowInput(string name, FlowHandler handler, string id = "") => FlowInputs[name] = handler;
        public void SetInput<T>(string name, T value) => ((ValueInput<T>)Inputs[name]).source = () => value;
        public T GetOutput<T>(string name) => ((Func<T>)Outputs[name])();
    }
    public abstract class FlowControlNode : FlowNode { }
    public abstract class EventNode : FlowNode { }
}

namespace FlowCanvas.Nodes
{
    public abstract class PureFunctionNode<R, T1> : FlowNode { public abstract R Invoke(T1 a); }
    public abstract class PureFunctionNode<R, T1, T2> : FlowNode { public abstract R Invoke(T1 a, T2 b); }
    public abstract class PureFunctionNode<R, T1, T2, T3, T4, T5, T6, T7, T8, T9> : FlowNode { public abstract R Invoke(T1 a, T2 b, T3 c, T4 d, T5 e, T6 f, T7 g, T8 h, T9 i); }
    public abstract class CallableFunctionNode<R, T1> : FlowNode { public abstract R Invoke(T1 a); }
    public abstract class CallableFunctionNode<R, T1, T2> : FlowNode { public abstract R Invoke(T1 a, T2 b); }
}

namespace Cinemachine { public class CinemachineStateDrivenCamera : MonoBehaviour { public interface ICutsceneActor { bool InCutscene { get; } } } }
namespace Ballistics
{
    /// <summary>What a surface is made of: the object spawned where a bullet hits it.</summary>
    public class BallisticMaterial : ScriptableObject { public GameObject ImpactObject; }
    /// <summary>Spawns hit objects; no renderer, so the object is only placed.</summary>
    public class BulletHandler : MonoBehaviour
    {
        public static BulletHandler instance;
        private void Awake() { instance = this; }
        public GameObject CreateHitObjectAt(Vector3 position, Vector3 normal, BallisticMaterial material)
        {
            if (material == null || material.ImpactObject == null) return null;
            return UnityEngine.Object.Instantiate(material.ImpactObject, position, Quaternion.LookRotation(normal));
        }
    }
}
namespace Rewired
{
    /// <summary>The input players; a test or the example presses a player's actions by name.</summary>
    public static class ReInput
    {
        public static readonly PlayerHelper players = new PlayerHelper();
        public class PlayerHelper
        {
            private readonly Dictionary<int, Player> all = new Dictionary<int, Player>();
            public Player GetPlayer(int id) => all.TryGetValue(id, out var p) ? p : all[id] = new Player();
        }
    }
    /// <summary>
    /// A press or release between frames counts on the next frame, as the engine reads input at a
    /// frame's start: the action is down on that frame, held until released, then up on one frame.
    /// </summary>
    public class Player
    {
        private readonly Dictionary<string, (int frame, float time)> pressed = new Dictionary<string, (int, float)>();
        private readonly Dictionary<string, (int frame, float held)> releasedAt = new Dictionary<string, (int, float)>();
        public void Press(string action) => pressed[action] = (UnityEngine.Time.frameCount + 1, UnityEngine.Time.unscaledTime);
        public void Release(string action) { if (pressed.TryGetValue(action, out var p)) releasedAt[action] = (UnityEngine.Time.frameCount + 1, UnityEngine.Time.unscaledTime - p.time); pressed.Remove(action); }
        public bool GetButton(string action) => pressed.ContainsKey(action);
        public bool GetButtonDown(string action) => pressed.TryGetValue(action, out var p) && p.frame == UnityEngine.Time.frameCount;
        public bool GetButtonUp(string action) => releasedAt.TryGetValue(action, out var r) && r.frame == UnityEngine.Time.frameCount;
        public float GetButtonPrevTimePressed(string action) => releasedAt.TryGetValue(action, out var r) ? r.held : 0f;
        public float GetButtonTimePressed(string action) => pressed.TryGetValue(action, out var p) ? UnityEngine.Time.unscaledTime - p.time : 0f;
    }
}
namespace FMODUnity
{
    /// <summary>A sound event; no audio, the parameters are only kept.</summary>
    public class StudioEventEmitter : MonoBehaviour
    {
        public readonly Dictionary<string, float> Parameters = new Dictionary<string, float>();
        public void SetParameter(string name, float value, bool ignoreSeekSpeed = false) => Parameters[name] = value;
    }
}
