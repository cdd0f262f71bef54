/*
 * Gives each gameplay event its own static channel: a GameEvent<T> keeps a list of handlers, and
 * senders call Trigger with a new payload object of that event's class. Subscriptions are
 * process-wide and last until they are removed, so any subscriber must pair Subscribe with
 * Unsubscribe. Trigger works on a copy of the list, so handlers may subscribe or unsubscribe while
 * an event is being delivered.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The game's event bus: one typed channel per gameplay event. Handlers subscribe and unsubscribe,
/// and Trigger calls every handler subscribed at that moment, in subscription order.
/// </summary>
public static class GameplayEvents
{
    public class GameEvent<T>
    {
        /// <summary>
        /// Duplicates are allowed: a handler added twice runs twice per Trigger, and each
        /// Unsubscribe removes one copy.
        /// </summary>
        private readonly List<Action<T>> handlers = new List<Action<T>>();

        /// <summary>With onlyOnce set, the handler is removed after its first call.</summary>
        public void Subscribe(Action<T> handler, bool onlyOnce = false)
        {
            if (!onlyOnce)
            {
                handlers.Add(handler);
                return;
            }
            // Declared before it is assigned so the lambda can refer to itself when it
            // unsubscribes.
            Action<T> once = null;
            // It removes itself before calling handler, so a throwing handler is still gone. The
            // list holds this wrapper rather than handler, so Unsubscribe(handler) does not cancel
            // a one-shot subscription.
            once = e => { Unsubscribe(once); handler(e); };
            handlers.Add(once);
        }

        public void Unsubscribe(Action<T> handler)
        {
            // Only the first matching entry is removed; a handler not in the list is ignored.
            handlers.Remove(handler);
        }

        public void Trigger(T e)
        {
            // The copy fixes the handler set at the call. A handler removed during delivery still
            // runs in this round if it comes later in the copy, and one added during delivery
            // first runs on the next Trigger.
            foreach (Action<T> handler in handlers.ToArray())
            {
                // An exception thrown by a handler leaves Trigger, and the handlers after it in
                // the copy are not called.
                handler(e);
            }
        }
    }

    public class DayChangedEvent { public int Day; }
    /// <summary>
    /// Payload classes with no fields only mark that the event happened.
    /// </summary>
    public class GameplaySettingsChangedEvent { }
    public class LoadingScreenWillAppearEvent { }
    public class UpdateInventoryEvent { }
    public class ConditionGroupCompletedEvent { }
    public class ConditionGroupUpdatedEvent { }
    public class ConditionGroupSelectedEvent { }
    public class EntityInterrogationFinishedEvent { public Entity Entity; }
    public class ItemCraftedEvent { }
    public class EntityPickedUpItemEvent { public Entity Entity; public ItemBase Item; }
    public class EntityKilledEvent { public Entity Entity; public UnityEngine.Component Killer; }
    public class EntityStunnedEvent { public Entity Entity; public Entity Source; }
    public class EntityCapturedEvent { public Entity Entity; }
    public class BossDiscoveredEvent { public BossDefinition Boss; }
    public class BossCreatedEvent { public BossDefinition Boss; }
    public class AnimalDamagedEvent { public AnimalController Animal; public UnityEngine.Component Damager; }

    public static readonly GameEvent<DayChangedEvent> DayChanged = new GameEvent<DayChangedEvent>();
    public static readonly GameEvent<GameplaySettingsChangedEvent> GameplaySettingsChanged = new GameEvent<GameplaySettingsChangedEvent>();
    public static readonly GameEvent<LoadingScreenWillAppearEvent> LoadingScreenWillAppear = new GameEvent<LoadingScreenWillAppearEvent>();
    public static readonly GameEvent<UpdateInventoryEvent> UpdateInventory = new GameEvent<UpdateInventoryEvent>();
    public static readonly GameEvent<ConditionGroupCompletedEvent> ConditionGroupCompleted = new GameEvent<ConditionGroupCompletedEvent>();
    public static readonly GameEvent<ConditionGroupUpdatedEvent> ConditionGroupUpdated = new GameEvent<ConditionGroupUpdatedEvent>();
    public static readonly GameEvent<ConditionGroupSelectedEvent> ConditionGroupSelected = new GameEvent<ConditionGroupSelectedEvent>();
    public static readonly GameEvent<EntityInterrogationFinishedEvent> EntityInterrogationFinished = new GameEvent<EntityInterrogationFinishedEvent>();
    public static readonly GameEvent<ItemCraftedEvent> ItemCrafted = new GameEvent<ItemCraftedEvent>();
    public static readonly GameEvent<EntityPickedUpItemEvent> EntityPickedUpItem = new GameEvent<EntityPickedUpItemEvent>();
    public static readonly GameEvent<EntityKilledEvent> EntityKilled = new GameEvent<EntityKilledEvent>();
    public static readonly GameEvent<EntityStunnedEvent> EntityStunned = new GameEvent<EntityStunnedEvent>();
    public static readonly GameEvent<EntityCapturedEvent> EntityCaptured = new GameEvent<EntityCapturedEvent>();
    public static readonly GameEvent<BossDiscoveredEvent> BossDiscovered = new GameEvent<BossDiscoveredEvent>();
    public static readonly GameEvent<BossCreatedEvent> BossCreated = new GameEvent<BossCreatedEvent>();
    public static readonly GameEvent<AnimalDamagedEvent> AnimalDamaged = new GameEvent<AnimalDamagedEvent>();
}
