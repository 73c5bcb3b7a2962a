using System;
using System.Collections.Generic;
using System.Linq;
using GALMEZA.Game.DataBase;
using GALMEZA.Game.Enums;
using GALMEZA.Game.Person.Equip;
using GALMEZA.Portable.Singletons;

namespace GALMEZA.Game.Person
{
    /// <summary>
    /// What the player wears: one item per gear slot with its inventory record. Each change is told
    /// through the static events (a null record: the slot was emptied).
    /// </summary>
    public class PlayerEquipManager : SingletonMonoBehaviour<PlayerEquipManager>
    {
        public static event Action<IEquipable, InventoryRecord> OnEquipedRecord;
        public static event Action<IEquipable, InventoryRecord> OnDurabilityChanged;

        public readonly Dictionary<IEquipable, InventoryRecord> EquipedItems = new Dictionary<IEquipable, InventoryRecord>();

        public void EquipItem(IEquipable equipable, InventoryRecord record)
        {
            UnequipItem(equipable.EquipReference);
            EquipedItems[equipable] = record;
            OnEquipedRecord?.Invoke(equipable, record);
        }

        public void UnequipItem(EquipReference reference)
        {
            var worn = EquipedItems.Keys.FirstOrDefault(x => x.EquipReference == reference);
            if (worn != null && EquipedItems.Remove(worn))
                OnEquipedRecord?.Invoke(worn, null);
        }

        public void Wear(EquipReference reference, int amount)
        {
            var worn = EquipedItems.FirstOrDefault(x => x.Key.EquipReference == reference);
            if (worn.Key == null)
                return;
            worn.Value.Durability = Math.Max(0, worn.Value.Durability - amount);
            OnDurabilityChanged?.Invoke(worn.Key, worn.Value);
        }

        /// <summary>
        /// Tells the listeners everything worn now, for a screen opened later.
        /// </summary>
        public void UpdateUIController()
        {
            foreach (var pair in EquipedItems)
                OnEquipedRecord?.Invoke(pair.Key, pair.Value);
        }
    }
}
