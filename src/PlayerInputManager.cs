using Rewired;
using UnityEngine;

/// <summary>
/// The player's input, read from the first Rewired player by action name. A press counts on the
/// frame the button goes down; a hold counts once, on the frame the button has been held for
/// HoldTime.
/// </summary>
public class PlayerInputManager : MonoBehaviour
{
    /// <summary>A button that opens a selection wheel when held and switches when tapped.</summary>
    public class SlotBinding
    {
        public string Action;

        public bool HoldBinding
        {
            get { return Instance.Held(Action); }
        }

        public bool SwitchBinding
        {
            get { return Instance.Player.GetButtonUp(Action) && Instance.Player.GetButtonPrevTimePressed(Action) < Instance.HoldTime; }
        }
    }

    private static PlayerInputManager instance;

    public static PlayerInputManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("Player Input").AddComponent<PlayerInputManager>();
            }
            return instance;
        }
    }

    public float HoldTime = 0.5f;

    /// <summary>Set while the player plays with a controller rather than mouse and keyboard.</summary>
    public bool ControllerUsed;

    public SlotBinding AbilitySlot = new SlotBinding { Action = "Ability Slot" };
    public SlotBinding UseItemSlot = new SlotBinding { Action = "Use Item Slot" };
    public SlotBinding WeaponSlot = new SlotBinding { Action = "Weapon Slot" };

    public Player Player
    {
        get { return ReInput.players.GetPlayer(0); }
    }

    private void Awake()
    {
        instance = this;
    }

    private bool Held(string action)
    {
        float held = Player.GetButtonTimePressed(action);
        return Player.GetButton(action) && held >= HoldTime && held - Time.unscaledDeltaTime < HoldTime;
    }

    public bool TurnFeaturesMenu { get { return Player.GetButtonDown("Features Menu"); } }
    public bool Reload { get { return Player.GetButtonDown("Reload"); } }
    public bool Aim { get { return Player.GetButton("Aim"); } }
    public bool JumpOrClimb { get { return Player.GetButtonDown("Jump"); } }
    public bool Melee { get { return Player.GetButtonDown("Melee"); } }
    public bool Stun { get { return Player.GetButtonDown("Stun"); } }
    public bool Fire { get { return Player.GetButtonDown("Fire"); } }
    public bool FireHold { get { return Player.GetButton("Fire"); } }
    public bool Interact { get { return Player.GetButtonDown("Interact"); } }
    public bool InteractHold { get { return Held("Interact"); } }
    public bool DragBodyHold { get { return Held("Drag Body"); } }
    public bool ShowItemSelector { get { return Player.GetButtonDown("Item Selector"); } }
    public bool AbilityPress { get { return Player.GetButtonDown("Ability"); } }

    public bool IsSneaking()
    {
        return Player.GetButton("Sneak");
    }
}
