using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// Hosts a script loaded at run time. Each script has its own dynamic blackboard; the static
/// blackboard is shared by all of them.
/// </summary>
public class ExternalScript : MonoBehaviour
{
    private static readonly Blackboard staticBlackboard = new Blackboard();

    public Blackboard DynamicBlackboard = new Blackboard();

    public Blackboard StaticBlackboard
    {
        get { return staticBlackboard; }
    }
}
