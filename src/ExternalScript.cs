using System;
using System.Reflection;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// Hosts the scripts loaded at run time beside it, whose variable handles it gives itself as Owner
/// before they run. Each host has its own dynamic blackboard; the static blackboard is shared by all.
/// </summary>
public class ExternalScript : MonoBehaviour
{
    private static readonly Blackboard staticBlackboard = new Blackboard();

    public Blackboard DynamicBlackboard = new Blackboard();

    public Blackboard StaticBlackboard
    {
        get { return staticBlackboard; }
    }

    private void Awake()
    {
        HostScripts();
    }

    /// <summary>Again before the scripts start, for a script added after the host woke.</summary>
    private void Start()
    {
        HostScripts();
    }

    /// <summary>Gives every variable handle of the scripts beside it this host as its Owner.</summary>
    private void HostScripts()
    {
        foreach (BaseExternalScript script in GetComponents<BaseExternalScript>())
        {
            for (Type type = script.GetType(); type != typeof(BaseExternalScript); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object handle = field.GetValue(script);
                    if (handle is BaseExternalScript.DynamicVariableBase)
                    {
                        ((BaseExternalScript.DynamicVariableBase)handle).Owner = this;
                    }
                    else if (handle is BaseExternalScript.StaticVariableBase)
                    {
                        ((BaseExternalScript.StaticVariableBase)handle).Owner = this;
                    }
                }
            }
        }
    }
}
