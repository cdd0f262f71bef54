using System;
using System.Collections;
using System.Collections.Generic;
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// What the player does from LateUpdate: the state it keeps between frames (what the player looks
/// at, the tracked targets, stamina, the held weapon slot, a dragged body) and the actions it
/// starts. An action that takes time runs as a coroutine and holds the interaction meanwhile, so
/// that no other starts.
/// </summary>
public partial class PlayerActions
{
    [Serializable]
    public class AmmoVisualization
    {
        public AmmoType[] AmmoTypes = new AmmoType[0];
        public GameObject[] Visuals = new GameObject[0];
    }

    [Serializable]
    public class SlotToDynamicBone
    {
        public Transform Transform;
        public Collider[] Colliders = new Collider[0];
    }

    /// <summary>How far the player reaches, and what the look-at cast hits.</summary>
    public float CheckDistance = 3f;

    public LayerMask LookingAtMask = ~0;

    /// <summary>What the player looks at this frame, and the parts of it the player can use.</summary>
    public GameObject LookingAt;

    public InteractableObject NearestInteractableObject;

    public DraggableBody NearestDraggableBody;

    /// <summary>The targets of a melee strike, a kill, a stun and a pull from the saddle this frame.</summary>
    public Transform TrackedMeleeTarget;

    public Transform TrackedKillTarget;

    public Transform TrackedStunTarget;

    public AINavMeshHumanoid TrackedUnmountTarget;

    /// <summary>How long the melee target has noticed the player, 0..1 of EnemySafeKillStunTime.</summary>
    public float TrackedKillOrStunDetectValue;

    public float EnemySafeKillStunTime = 2f;

    /// <summary>The activities in which a humanoid lies down and can be killed at once.</summary>
    public int[] LyingHumanoidActivityIds = new int[0];

    public CutsceneInteractionsDescription CutsceneInteractions = new CutsceneInteractionsDescription();

    /// <summary>The group the player last came into, and the settlement sound it drives.</summary>
    public WorldGroup CurrentGroup;

    public FMODUnity.StudioEventEmitter SettlementSnapshot;

    /// <summary>Seconds after the last aim before the held weapon goes back to its slot.</summary>
    public float HideWeaponAfter = 10f;

    /// <summary>The spare slot the held weapon comes from, -1 for none.</summary>
    public int ActiveWeaponSlot = -1;

    public int ActiveAbilitySlot;

    public int LastActiveAbilitySlot;

    /// <summary>The sounds of an empty weapon, by weapon type.</summary>
    public GameObject[] EmptyWeaponSound = new GameObject[0];

    public AmmoVisualization[] AmmoVisualizations = new AmmoVisualization[0];

    public SlotToDynamicBone[] SlotsToDynamicBone = new SlotToDynamicBone[0];

    /// <summary>What a tamed animal becomes, and the menu (closed until then) that names and paints it.</summary>
    public PersonalHorse PersonalHorsePrefab;

    public HorsePaintMenu HorsePaintMenu;

    public string DefaultSaveName = "Autosave";

    /// <summary>World hours that pass when the player rests.</summary>
    public float RestHours = 8f;

    public float JumpTime = 0.8f;

    public float JumpStamina = 5f;

    public float MeleeDamage = 10f;

    public float MeleeTime = 0.6f;

    public float InteractionTime = 1f;

    /// <summary>Seconds before another body can be dragged, and the point a dragged body follows.</summary>
    public float DragCooldown = 1f;

    public Transform DragPoint;

    public bool InJump;

    /// <summary>How far beside the horse or wagon the player stands after getting off.</summary>
    public float DismountDistance = 1.5f;

    /// <summary>Set for a hit to spawn blood there on the next frame.</summary>
    public Transform spawnBloodHitAt;

    private readonly RaycastHit[] interactionHits = new RaycastHit[16];

    private NavMeshObstacle cachedObstacle;

    private float defaultObstacleRadius;

    private float defaultObstacleHeight;

    private CharacterMovementController characterMovementController;

    private Animator cachedAnimator;

    private GrounderBipedIK grounderIk;

    private Entity.StatusVariable stamina;

    private Entity.StatusVariable staminaGain;

    private Entity.StatusVariable staminaLose;

    private float settlementDistance;

    private float settlementType;

    private string lastEnteredGroupName;

    private int playingMeleeEffect;

    private float lastAiming = -1f;

    private float dragCooldown;

    private Rigidbody draggingBody;

    private WagonControllerEx drivenWagon;

    private Transform draggingTarget;

    private bool interacting
    {
        get { return inInteraction; }
    }

    /// <summary>Finds the player's parts that LateUpdate uses; called from Awake.</summary>
    private void FindParts()
    {
        characterMovementController = characterWeaponController;
        cachedObstacle = GetComponent<NavMeshObstacle>();
        defaultObstacleRadius = cachedObstacle.radius;
        defaultObstacleHeight = cachedObstacle.height;
        cachedAnimator = GetComponentInChildren<Animator>();
        grounderIk = GetComponentInChildren<GrounderBipedIK>();
        stamina = entity.Status.Find("Stamina");
        staminaGain = entity.Status.Find("Stamina Gain");
        staminaLose = entity.Status.Find("Stamina Lose");
    }

    /// <summary>Runs the action as the player's one interaction; does nothing while another runs.</summary>
    private IEnumerator Interaction(IEnumerator action)
    {
        if (inInteraction)
        {
            yield break;
        }
        inInteraction = true;
        yield return action;
        inInteraction = false;
    }

    private bool GetIsHorseSneaking()
    {
        return characterWeaponController.Mounted && characterMovementController.Sneak;
    }

    /// <summary>Whether the way between the points is blocked, on the navigation mesh.</summary>
    private bool CheckNavmeshOrRaycast(Vector3 from, Vector3 to)
    {
        return NavMesh.Raycast(from, to, out NavMeshHit hit, NavMesh.AllAreas);
    }

    /// <summary>Whether the living creature is seen from the camera: nothing but itself stands between.</summary>
    private bool checkEntityCast(Creature target)
    {
        if (!target.IsAlive())
        {
            return false;
        }
        return !Physics.Linecast(MainCameraAccessor.CameraMainTransform.position, target.Center, out RaycastHit hit, LookingAtMask) || hit.transform.IsChildOf(target.cachedTransform);
    }

    private bool checkAnimalCast(AnimalController animal)
    {
        return checkEntityCast(animal);
    }

    /// <summary>Whether the entity can be struck: a living one other than the player.</summary>
    private bool isValidEntityTarget(Entity target)
    {
        return target != entity && target.IsAlive();
    }

    /// <summary>Swaps the held item with the one in the spare slot, which becomes the active weapon slot.</summary>
    private void SwitchToSpareItem(int slot)
    {
        Entity.ItemAttachPoint point = entity.SpareAttachPoints[slot];
        ItemBase held = entity.ActiveItem;
        entity.ActiveItem = point.Item;
        point.Item = held;
        ActiveWeaponSlot = slot;
    }

    /// <summary>A tap of the weapon binding draws the weapon of the slot kind, or puts it back.</summary>
    private void CheckWeaponBinding(PlayerInputManager.SlotBinding binding, ItemBase.EItemSlot slot)
    {
        if (!binding.SwitchBinding)
        {
            return;
        }
        for (int i = 0; i < entity.SpareAttachPoints.Length; i++)
        {
            ItemBase item = entity.SpareAttachPoints[i].Item;
            if ((item != null && item.Slot == slot) || (item == null && entity.ActiveItem != null && entity.ActiveItem.Slot == slot))
            {
                SwitchToSpareItem(i);
                lastAiming = Time.time;
                return;
            }
        }
    }

    private void InteractWith(InteractableObject interactableObject)
    {
        interactableObject.OnInteract();
    }

    /// <summary>Uses the ability of the slot: refused with its reason, or held until the button is released.</summary>
    private void UseAbility(int slot)
    {
        if (slot < 0 || slot >= entity.KnownAbilities.Count)
        {
            return;
        }
        Ability ability = entity.KnownAbilities[slot];
        if (!ability.CanBeUsed(entity))
        {
            InformationalScreen.Instance.AddSmallMessage(ability.CantBeUsedReason(entity), 2f, 0.5f, false);
            return;
        }
        StartCoroutine(HoldAbility(ability));
    }

    private IEnumerator HoldAbility(Ability ability)
    {
        ability.HoldTimer = 0f;
        while (PlayerInputManager.Instance.Player.GetButton("Ability"))
        {
            ability.HoldTimer += Time.deltaTime;
            yield return null;
        }
        ability.EndUse(entity);
    }

    /// <summary>A wheel of the known abilities; the chosen one becomes the active slot.</summary>
    private void ShowAbilitySelectionWheel()
    {
        string[] names = entity.KnownAbilities.ConvertAll(a => a.name).ToArray();
        SelectionWheelHandler.Show(names, i =>
        {
            LastActiveAbilitySlot = ActiveAbilitySlot;
            ActiveAbilitySlot = i;
        });
    }

    /// <summary>A wheel of the carried items that can be used; the chosen one is used.</summary>
    private void ShowUsableItemSelector()
    {
        List<WorldGroup.ItemAmountDescription> usable = entity.Items.FindAll(i => i.Item.CanBeUsed);
        SelectionWheelHandler.Show(usable.ConvertAll(i => i.Item.Name).ToArray(), i => StartCoroutine(UseItem(usable[i].Item)));
    }

    private IEnumerator ShowFeaturesMenu()
    {
        if (MenuFeatures.Active)
        {
            MenuFeatures.Close();
        }
        else
        {
            // A menu hidden since the start has never been enabled, so it is found in the scene.
            MenuFeatures menu = MenuFeatures.Instance != null ? MenuFeatures.Instance : FindObjectOfType<MenuFeatures>(true);
            if (menu != null)
            {
                menu.gameObject.SetActive(true);
            }
        }
        yield break;
    }

    private IEnumerator Reload()
    {
        RangedWeaponItem weapon = entity.ActiveItem as RangedWeaponItem;
        if (weapon != null)
        {
            yield return characterWeaponController.Reload(weapon);
        }
    }

    /// <summary>With empty hands, draws the weapon of the active slot and reloads it.</summary>
    private IEnumerator ForceReload()
    {
        if (ActiveWeaponSlot != -1 && entity.SpareAttachPoints[ActiveWeaponSlot].Item is RangedWeaponItem)
        {
            SwitchToSpareItem(ActiveWeaponSlot);
            lastAiming = Time.time;
            yield return Reload();
        }
    }

    private IEnumerator Jump()
    {
        InJump = true;
        characterMovementController.Locomotion.JumpRequested = true;
        stamina.Current -= JumpStamina;
        yield return new WaitForSeconds(JumpTime);
        InJump = false;
    }

    /// <summary>
    /// Turns to the point and strikes along the direction: the target takes MeleeDamage (twice
    /// that when heavy) if it is still within reach.
    /// </summary>
    private IEnumerator MeleeAttack(Transform target, Vector3 direction, Vector3 point, bool heavy)
    {
        return Interaction(Strike(target, direction, point, heavy));
    }

    private IEnumerator Strike(Transform target, Vector3 direction, Vector3 point, bool heavy)
    {
        cachedTransform.forward = (point - cachedTransform.position).ToPlaneXZ().normalized;
        playingMeleeEffect = 10;
        yield return new WaitForSeconds(MeleeTime * 0.5f);
        Entity victim = target != null ? target.GetComponent<Entity>() : null;
        if (victim != null && Vector3.Distance(target.position, cachedTransform.position) <= CheckDistance)
        {
            RaycastHit hit = default(RaycastHit);
            victim.TakeHit(entity, heavy ? MeleeDamage * 2f : MeleeDamage, entity.Center, direction, ref hit, false, true);
            spawnBloodHitAt = target;
        }
        yield return new WaitForSeconds(MeleeTime * 0.5f);
    }

    /// <summary>Plays the cutscene on the animators from startActor on; a killing one kills the last actor's entity.</summary>
    private IEnumerator PlayCutscene(CutsceneSetup cutscene, int startActor, Animator[] actors)
    {
        return Interaction(Cutscene(cutscene, startActor, actors));
    }

    private IEnumerator Cutscene(CutsceneSetup cutscene, int startActor, Animator[] actors)
    {
        InCutscene = true;
        PlayingCutscene = true;
        for (int i = startActor; i < actors.Length; i++)
        {
            if (actors[i] != null)
            {
                actors[i].SetTrigger(cutscene.AnimationTrigger);
            }
        }
        yield return new WaitForSeconds(cutscene.Duration);
        Entity victim = actors[actors.Length - 1] != null ? actors[actors.Length - 1].GetComponentInParent<Entity>() : null;
        if (cutscene.KillsVictim && victim != null && victim != entity)
        {
            RaycastHit hit = default(RaycastHit);
            victim.TakeHit(entity, victim.Health.Current, entity.Center, cachedTransform.forward, ref hit, true, true);
        }
        PlayingCutscene = false;
        InCutscene = false;
    }

    /// <summary>
    /// A stun from behind: a target that noticed the player long enough fails it (its failure
    /// cutscene plays), otherwise the success cutscene plays and the humanoid is stunned. Either way
    /// EntityInterrogationFinished is raised for it at the end.
    /// </summary>
    private IEnumerator Interrogate(AINavMeshHumanoid humanoid, bool longLasting, CutsceneSetup success, CutsceneSetup failure, int startActor, Animator[] actors)
    {
        return Interaction(Stun(humanoid, longLasting, success, failure, startActor, actors));
    }

    private IEnumerator Stun(AINavMeshHumanoid humanoid, bool longLasting, CutsceneSetup success, CutsceneSetup failure, int startActor, Animator[] actors)
    {
        if (longLasting)
        {
            if (failure != null)
            {
                yield return Cutscene(failure, startActor, actors);
            }
        }
        else
        {
            yield return Cutscene(success, startActor, actors);
            humanoid.EnterRestMode(AINavMeshHumanoid.EState.Stunned);
        }
        GameplayEvents.EntityInterrogationFinished.Trigger(new GameplayEvents.EntityInterrogationFinishedEvent { Entity = humanoid.Entity });
    }

    /// <summary>Captures the humanoid: EntityCaptured is raised for it.</summary>
    private IEnumerator CaptureHumanoid(AINavMeshHumanoid humanoid)
    {
        return Interaction(Act(() =>
        {
            humanoid.EnterRestMode(AINavMeshHumanoid.EState.Captured);
            GameplayEvents.EntityCaptured.Trigger(new GameplayEvents.EntityCapturedEvent { Entity = humanoid.Entity });
        }));
    }

    private IEnumerator ReleaseHumanoid(AINavMeshHumanoid humanoid)
    {
        return Interaction(Act(() => DoRelease(humanoid)));
    }

    /// <summary>Pulls the rider off its mount, stunned.</summary>
    private IEnumerator UnmountHumanoid(AINavMeshHumanoid humanoid)
    {
        return Interaction(Act(() =>
        {
            CharacterWeaponController rider = humanoid.characterWeaponController;
            if (rider.ActiveMount != null)
            {
                rider.ActiveMount.MountedBy = null;
            }
            rider.ActiveMount = null;
            rider.Mounted = false;
            humanoid.EnterRestMode(AINavMeshHumanoid.EState.Stunned);
        }));
    }

    /// <summary>Waits InteractionTime, then does the action.</summary>
    private IEnumerator Act(Action action)
    {
        yield return new WaitForSeconds(InteractionTime);
        action();
    }

    /// <summary>Gets on the animal: the player rides it from its saddle. The personal horse's map icon hides meanwhile.</summary>
    private IEnumerator Mount(AnimalController animal)
    {
        return Interaction(Act(() =>
        {
            animal.MountedBy = characterWeaponController;
            characterWeaponController.ActiveMount = animal;
            characterWeaponController.Mounted = true;
            cachedTransform.position = animal.cachedTransform.position;
            if (animal is PersonalHorse)
            {
                ((PersonalHorse)animal).DisableMapIcon();
            }
        }));
    }

    /// <summary>Takes the wagon's reins.</summary>
    private IEnumerator MountWagon(WagonControllerEx wagon)
    {
        return Interaction(Act(() =>
        {
            wagon.Driver = entity;
            drivenWagon = wagon;
            characterWeaponController.MountedWagon = true;
            cachedTransform.position = wagon.transform.position;
        }));
    }

    /// <summary>Gets off the animal or the wagon to stand DismountDistance beside it; the personal horse's map icon shows again.</summary>
    private IEnumerator Dismount()
    {
        return Interaction(Act(() =>
        {
            AnimalController mount = characterWeaponController.ActiveMount;
            Transform ridden = mount != null ? mount.cachedTransform : drivenWagon != null ? drivenWagon.transform : null;
            if (mount != null)
            {
                mount.MountedBy = null;
                if (mount is PersonalHorse)
                {
                    ((PersonalHorse)mount).EnableMapIcon();
                }
            }
            if (drivenWagon != null)
            {
                drivenWagon.Driver = null;
            }
            drivenWagon = null;
            characterWeaponController.ActiveMount = null;
            characterWeaponController.Mounted = false;
            characterWeaponController.MountedWagon = false;
            if (ridden != null)
            {
                cachedTransform.position = ridden.position + ridden.right * DismountDistance;
            }
        }));
    }

    /// <summary>Takes the item lying in the world (EntityPickedUpItem is raised), with a message when showMessage is set.</summary>
    private IEnumerator PickUpItem(ItemBase item, bool showMessage)
    {
        return Interaction(Act(() =>
        {
            entity.GiveItem(item, 1);
            GameplayEvents.EntityPickedUpItem.Trigger(new GameplayEvents.EntityPickedUpItemEvent { Entity = entity, Item = item });
            if (showMessage)
            {
                InformationalScreen.Instance.AddSmallMessage("$PlayerActions_PickedUp".Localize(1, item.Name), 2f, 0.5f, false);
            }
            Destroy(item.gameObject);
        }));
    }

    private IEnumerator UseItem(ItemBase item)
    {
        item.Use(entity, false);
        yield break;
    }

    /// <summary>Gathers the source's item (EntityPickedUpItem is raised); a source with no uses left is disabled.</summary>
    private IEnumerator PickUpItemSource(ItemSource source)
    {
        return Interaction(Act(() =>
        {
            entity.GiveItem(source.Item, source.Amount);
            GameplayEvents.EntityPickedUpItem.Trigger(new GameplayEvents.EntityPickedUpItemEvent { Entity = entity, Item = source.Item });
            InformationalScreen.Instance.AddSmallMessage("$PlayerActions_PickedUp".Localize(source.Amount, source.Item.Name), 2f, 0.5f, false);
            if (--source.Uses <= 0)
            {
                source.enabled = false;
            }
        }));
    }

    /// <summary>
    /// Opens the exchange with the items on the next frame, so the Interact press that opened it
    /// does not also close it as the topmost dialog.
    /// </summary>
    private IEnumerator ShowExchange(List<WorldGroup.ItemAmountDescription> items, string title, float weightLimit = 0f)
    {
        yield return null;
        ItemExchangeDialogBox.Show(items, title, weightLimit);
    }

    private IEnumerator ShowItemContainerDialog(ItemContainer container, string title)
    {
        return ShowExchange(container.AvailableItems, title, container.ContainerMaxWeight);
    }

    private IEnumerator ShowDeadBodyDialog(PersistentDeadBody body)
    {
        return ShowExchange(body.AvailableItems, string.Empty);
    }

    private IEnumerator ShowStunnedDialog(Entity stunned)
    {
        return ShowExchange(stunned.Items, stunned.Name);
    }

    /// <summary>Opens the personal horse's bag: the exchange with its container up to the bag's weight, with the bag menu in it.</summary>
    private IEnumerator ShowHorseBag(ItemContainer bag)
    {
        PersonalHorse.Instance.CurrentExchangeDialog = ItemExchangeDialogBox.Show(bag.AvailableItems, PersonalHorse.Instance.HorseName, PersonalHorse.Instance.BondSettings.Bag.ContainerMaxWeight);
        HorseBagMenu menu = PersonalHorse.Instance.CurrentExchangeDialog.GetComponentInChildren<HorseBagMenu>(true);
        if (menu != null)
        {
            menu.gameObject.SetActive(true);
        }
        yield break;
    }

    /// <summary>
    /// Tames the animal: a personal horse made from PersonalHorsePrefab takes its place, and the
    /// paint menu opens to name and paint it once the horse has started.
    /// </summary>
    private IEnumerator ShowHorsePaint(AnimalController animal)
    {
        Instantiate(PersonalHorsePrefab, animal.cachedTransform.position, animal.cachedTransform.rotation);
        Destroy(animal.gameObject);
        yield return null;
        // Confirming or dismissing closes the menu, so that play goes on.
        HorsePaintMenu.OnConfirm = HorsePaintMenu.OnDismiss = () => HorsePaintMenu.gameObject.SetActive(false);
        HorsePaintMenu.gameObject.SetActive(true);
        HorsePaintMenu.Show();
    }

    private IEnumerator OpenCloseDoor(Door door)
    {
        return Interaction(Act(() => door.Opened = !door.Opened));
    }

    private IEnumerator InteractWithConditionSwitchablePoint(ConditionSwitchablePoint point)
    {
        return Interaction(Act(() => point.Switched = !point.Switched));
    }

    /// <summary>Does the first action of the point whose place the player stands near, for its duration.</summary>
    private IEnumerator InteractWithIdlePointOfInterest(IdlePointOfInterest point)
    {
        IdlePointOfInterest.AvailableActionDescription action = Array.Find(point.AvailableActions, a => a.ReferenceTransform != null && (a.ReferenceTransform.position - cachedTransform.position).sqrMagnitude <= a.ReferenceTransformRadius * a.ReferenceTransformRadius);
        if (action != null)
        {
            cachedTransform.position = action.ReferenceTransform.position;
            yield return Interaction(Idle(action.Duration));
        }
    }

    private IEnumerator Idle(float duration)
    {
        yield return new WaitForSeconds(duration);
    }

    /// <summary>
    /// Rests and saves the game, unless saving is not allowed now (the reason is shown). With
    /// modifyWorld, RestHours of world time pass first. The world is saved under the save name
    /// between the save hooks of its saved objects, and onSaved is called with the save name.
    /// </summary>
    private IEnumerator RestAndSave(string saveName, Transform restAt, bool modifyWorld, Action<string> onSaved)
    {
        string reason;
        if (!GameplayExtensions.SaveAllowed(out reason))
        {
            InformationalScreen.Instance.AddSmallMessage(reason, 3f, 0.5f, false);
            yield break;
        }
        yield return Interaction(Rest(saveName, restAt, modifyWorld, onSaved));
    }

    private IEnumerator Rest(string saveName, Transform restAt, bool modifyWorld, Action<string> onSaved)
    {
        if (restAt != null)
        {
            cachedTransform.position = restAt.position;
        }
        yield return new WaitForSeconds(InteractionTime);
        if (modifyWorld)
        {
            TimeManager.Instance.CurrentWorldHour += RestHours;
        }
        ResourceBasedBehaviour[] saved = FindObjectsOfType<ResourceBasedBehaviour>();
        foreach (ResourceBasedBehaviour behaviour in saved)
        {
            behaviour.OnWillSave(saved);
        }
        SaveGameManager.Save(saveName);
        foreach (ResourceBasedBehaviour behaviour in saved)
        {
            behaviour.OnGameWasSaved();
        }
        InformationalScreen.Instance.AddSmallMessage("$PlayerActions_GameSaved".Localize(saveName), 3f, 0.5f, false);
        onSaved?.Invoke(saveName);
    }

    /// <summary>Drags the body to DragPoint while the drag button is held; another drag waits DragCooldown.</summary>
    private IEnumerator DragDraggableBody(DraggableBody body)
    {
        draggingBody = body.Body;
        draggingTarget = DragPoint;
        characterMovementController.Dragging = true;
        while (PlayerInputManager.Instance.Player.GetButton("Drag Body"))
        {
            yield return null;
        }
        draggingBody = null;
        draggingTarget = null;
        characterMovementController.Dragging = false;
        dragCooldown = DragCooldown;
    }
}
