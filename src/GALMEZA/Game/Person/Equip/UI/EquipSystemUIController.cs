/*
 * Binds the equipment slots in the UI to PlayerEquipManager. Awake sets every slot to its empty
 * look, subscribes to the manager's static equip and durability events, and asks an existing
 * manager to push its current state. IndicateInterface then redraws one slot for each event. A
 * slot's click callback calls RemoveInterface, which asks the manager to unequip. The manager then
 * raises its event again and the slot is redrawn. RefreshDurability redraws only the durability
 * bars, reading the manager's equipped items and the maximum values from the balance database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALMEZA.Game.DataBase;
using GALMEZA.Game.Enums;
using GALMEZA.Portable;
using GALMEZA.Portable.Singletons;
using GALMEZA.Portable.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GALMEZA.Game.Person.Equip.UI
{
    /// <summary>
    /// Контроллер интерфейса экипироваки
    /// </summary>
    public class EquipSystemUIController : UIController
    {
        /// <summary>
        /// Пара Слот-Наименаование
        /// </summary>
        [Serializable]
        public class PairSimpleUISlotEquipReference
        {
            /// <summary>
            /// Ссылка на экипируемый предмет
            /// </summary>
            public EquipReference Reference;

            /// <summary>
            /// Ссылка на слот для экипиовки
            /// </summary>
            public SimpleUISlot Slot;
            /// <summary>
            /// Спрайт по умолчанию для слота
            /// </summary>
            public Sprite DefaultSprite;
        }

        /// <summary>
        /// Each entry links one EquipReference to its slot. Lookups take the first entry whose
        /// Reference matches.
        /// </summary>
        [SerializeField]
        private PairSimpleUISlotEquipReference[] _wearSlots;

        [SerializeField]
        private Gradient DurabilityGradient;

        /// <summary>
        /// Dividing a Color divides alpha too, which gives black at half opacity.
        /// </summary>
        [SerializeField] 
        private Color DisabledColor = Color.black / 2;

        /// <summary>
        /// Наполняет слоты для одеваемых предметов
        /// </summary>
        [ContextMenu("InitPairs")]
        public void InitPairs()
        {
            // The array is rebuilt with one entry for each enum value, so any Slot and
            // DefaultSprite assigned before are lost.
            var pairs = new List<PairSimpleUISlotEquipReference>();
            foreach (var reference in Enum.GetValues(typeof(EquipReference)))
            {
                pairs.Add(new PairSimpleUISlotEquipReference
                {
                    Reference = (EquipReference) reference
                });
            }

            _wearSlots = pairs.ToArray();
        }
        /// <summary>
        /// Запоминает спрайты слотов по умолчанию
        /// </summary>
        [ContextMenu("InitDefaultSprites")]
        public void InitDefaultSprites()
        {
            // This should run after the slots are assigned, because it copies each slot's current
            // image sprite as its empty look.
            foreach (var pair in _wearSlots)
            {
                if(pair.Slot)
                    pair.DefaultSprite = pair.Slot.SlotImage.sprite;
            }
        }

        public void Awake()
        {
            Init();

            // The events are static, so OnDestroy must remove these handlers or the manager would
            // keep calling a destroyed controller.
            PlayerEquipManager.OnEquipedRecord += IndicateInterface;
            PlayerEquipManager.OnDurabilityChanged += IndicateInterface;
            // This covers a manager that already exists when the UI is created and had no listener
            // when it equipped items.
            if (SingletonMonoBehaviour<PlayerEquipManager>.Instance)
                SingletonMonoBehaviour<PlayerEquipManager>.Instance.UpdateUIController();
        }


        /// <summary>
        /// Инициализирует слоты
        /// На случай горячей переподгрузки сцены при разработке
        /// </summary>
        public void Init()
        {
            foreach (var pair in _wearSlots)
            {
                if(pair == null) continue;
                if(!pair.Slot) continue;
                
                // The lambda captures the loop's pair, so each slot unequips its own reference.
                pair.Slot.SetCallback(o =>
                {
                    RemoveInterface(pair.Reference);
                }, pair.Reference);
                pair.Slot.Init(string.Empty, pair.DefaultSprite, DisabledColor);
                pair.Slot.GetModule<ImageFillUIModule>().SetFill(0);
            }
        }

        /// <summary>
        /// This is raised with true when the component is enabled and false when it is disabled,
        /// and only if a handler is attached.
        /// </summary>
        public static event Action<bool> OnSupermanSetActive;

        private void OnEnable()
        {
            if (OnSupermanSetActive != null)
                OnSupermanSetActive(true);
        }

        private void OnDisable()
        {
            if (OnSupermanSetActive != null)
                OnSupermanSetActive(false);
        }

        private void OnDestroy()
        {
            PlayerEquipManager.OnEquipedRecord -= IndicateInterface;
            PlayerEquipManager.OnDurabilityChanged -= IndicateInterface;
        }

        /// <summary>
        /// Отображает экипировку на интерфейсе
        /// </summary>
        /// <param name="equipable"></param>
        /// <param name="record"></param>
        public void IndicateInterface(IEquipable equipable, InventoryRecord record)
        {
            Debug.Log("[EquipUIController] -> IndicateInterface " + equipable.EquipReference +" " + (record==null?"null":record.ToString()));
            // If no pair matches, the error is logged and nothing is redrawn.
            var pair = _wearSlots.FirstOrDefault(x => x.Reference == equipable.EquipReference);
            if (pair == null)
            {
                Debug.LogError("Cant Show On Interface. Reference Slot Not Found. " + equipable.EquipReference);
                return;
            }

            if (record != null)
            {
                // The count label is shown only when more than one item is equipped, so a single
                // item has an empty label.
                pair.Slot.Init(record.EquipedCount>1?record.EquipedCount.ToString():string.Empty, record.Name.ToSprite(), Color.white);

                // The callback is bound again here with the item's reference, replacing the one
                // set in Init.
                pair.Slot.SetCallback(o =>
                {
                    RemoveInterface(equipable.EquipReference);
                }, equipable.EquipReference);

                // The bar shows current durability over maximum durability, so 30 of 60 gives 0.5,
                // and the gradient is sampled at 0.5 for the bar's color.
                var fill = record.Durability / (float) equipable.Durability;
                // If both durabilities are zero, 0/0 gives NaN, and then the bar is left
                // unchanged.
                if (!float.IsNaN(fill))
                {
                    var image = pair.Slot.GetModule<ImageFillUIModule>();
                    image.SetFill(fill);
                    image.SetFillColor(DurabilityGradient.Evaluate(fill));
                }
            }
            else
            {
                // An empty record returns the slot to the default sprite and the dimmed color.
                pair.Slot.Clear();
                pair.Slot.Init(string.Empty, pair.DefaultSprite, DisabledColor);
            }
        }
        /// <summary>
        /// Снимает выбранное снаряжение с игрока
        /// </summary>
        /// <param name="equipReference"></param>
        public void RemoveInterface(EquipReference equipReference)
        {
            SingletonMonoBehaviour<PlayerEquipManager>.Instance.UnequipItem(equipReference);
        }
        /// <summary>
        /// Обновляет прогресс долговечности надетого обмундирования
        /// </summary>
        public void RefreshDurability()
        {
            foreach (var pair in _wearSlots)
            {
                // When nothing matches, FirstOrDefault returns a default pair whose Value is null,
                // so the slot takes the else branch.
                var equipable = SingletonMonoBehaviour<PlayerEquipManager>.Instance.EquipedItems.FirstOrDefault(x => x.Key.EquipReference == pair.Reference).Value;
                if (equipable != null)
                {

                    // The maximum durability comes from the Armour balance record with the same
                    // Id, so 45 of 90 fills half the bar.
                    var equipableBalance = DataBaseManager.BalanceDataBase.GetRecord<Armour, UltimateData>(x => x.Id == equipable.Id);

                    var fill = equipable.Durability / (float) equipableBalance.Durability;
                    var image = pair.Slot.GetModule<ImageFillUIModule>();
                    image.SetFill(fill);
                    image.SetFillColor(DurabilityGradient.Evaluate(fill));
                }
                else
                {
                    // A clear fill color hides the bar but keeps its fill amount.
                    pair.Slot.GetModule<ImageFillUIModule>().SetFillColor(Color.clear);
                }
            }
        }
    }
}
