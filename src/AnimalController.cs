using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using UnityEngine;

/// <summary>
/// An animal entity, run by its behaviour tree: sharedTarget is what it attacks, sharedScaredOf
/// what it flees. A rideable animal has a Mount; MountedBy is the character riding it. Every awake
/// animal is in AllAnimals until it is destroyed.
/// </summary>
public class AnimalController : Creature
{
    public enum EState
    {
        None,
        Active
    }

    /// <summary>Where the animal is ridden from: the mount cutscenes and the highlight that marks it.</summary>
    [System.Serializable]
    public class MountDescription
    {
        public GameObject[] MountCutscenes = new GameObject[0];
        public Highlight HighlightComponent;

        public bool EnableHighlight
        {
            get { return HighlightComponent.enabled; }
            set { HighlightComponent.enabled = value; }
        }
    }

    public static List<AnimalController> AllAnimals = new List<AnimalController>();

    public EState State;
    public MountDescription Mount = new MountDescription();
    public CharacterMovementController MountedBy;
    public float AttackDamage;
    public ImportantBone[] RegularBones = new ImportantBone[0];
    [HideInInspector] public Vector3 upVector = Vector3.up;
    [HideInInspector] public float height;

    protected Animator cachedAnimator;
    protected SharedGameObject sharedTarget;
    protected SharedGameObject sharedScaredOf;
    protected StatusVariable attackValue;
    protected int anim_GetHit = Animator.StringToHash("GetHit");
    private BehaviorTree behaviorTree;
    private int interactions;

    public GameObject CurrentTarget
    {
        get { return sharedTarget != null ? sharedTarget.Value : null; }
    }

    public override void Awake()
    {
        base.Awake();
        AllAnimals.Add(this);
        cachedAnimator = GetComponentInChildren<Animator>();
        behaviorTree = GetComponent<BehaviorTree>();
        sharedTarget = new SharedGameObject();
        sharedScaredOf = new SharedGameObject();
        attackValue = Status.Find("Attack");
        height = cachedTransform.position.y;
    }

    /// <summary>A ridden animal moves as one with its rider.</summary>
    public override void OnLateUpdate()
    {
        base.OnLateUpdate();
        if (MountedBy != null)
        {
            cachedTransform.position = MountedBy.transform.position;
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        AllAnimals.Remove(this);
    }

    /// <summary>Ticks the behaviour tree now, so it reacts to a hit in this frame.</summary>
    public void ForceUpdateBehaviourTree()
    {
        if (behaviorTree != null && interactions == 0)
        {
            behaviorTree.Update();
        }
    }

    /// <summary>While an interaction runs, the behaviour tree is paused.</summary>
    public void BeginInteraction()
    {
        interactions++;
        if (behaviorTree != null)
        {
            behaviorTree.enabled = false;
        }
    }

    public void EndInteraction()
    {
        interactions = Mathf.Max(0, interactions - 1);
        if (behaviorTree != null && interactions == 0)
        {
            behaviorTree.enabled = true;
        }
    }

    public void EnableChildColliders()
    {
        SetChildColliders(true);
    }

    public void DisableChildColliders()
    {
        SetChildColliders(false);
    }

    private void SetChildColliders(bool enabled)
    {
        foreach (Collider childCollider in GetComponentsInChildren<Collider>())
        {
            if (childCollider.transform != cachedTransform)
            {
                childCollider.enabled = enabled;
            }
        }
    }
}
