/*
 * Exercises the player's on-screen controls built through EngineHost: the equipment manager and
 * its slot screen, the hands holding a pooled weapon model, the use-stick menu, the stamina bar,
 * the target info panel and the settings screen. Each test builds its objects, drives them with
 * calls, stick pushes or button presses, and runs time forward. It then reads the state back from
 * the UI components. The equipment tests keep the manager and screen in fields filled by
 * BuildEquip, and the settings tests share a lazily built screen.
 */
using System.Collections.Generic;
using System.Linq;
using GALMEZA.Game.DataBase;
using GALMEZA.Game.Enums;
using GALMEZA.Game.Interact;
using GALMEZA.Game.Person;
using GALMEZA.Game.Person.Equip;
using GALMEZA.Game.Person.Equip.UI;
using GALMEZA.Game.UI;
using GALMEZA.Portable.Pool;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class HudTests : GameTest
    {
        PlayerEquipManager _equip;
        EquipSystemUIController _screen;

        /// <summary>
        /// Builds the armour balance before the equipment manager and slot screen, and returns the
        /// armours for the tests to equip.
        /// </summary>
        Armour[] BuildEquip()
        {
            var armours = Jobs.BuildEquipBalance();
            EngineHost.Build(() => { _equip = new GameObject().AddComponent<PlayerEquipManager>(); _screen = Jobs.BuildEquipScreen(); });
            return armours;
        }

        [Fact]
        public void EquipShowsTheItemInItsSlotAndAPressTakesItOff()
        {
            var armours = BuildEquip();
            var errors = new List<string>();
            // The log is listened to only around the two EquipItem calls. The boots have no slot
            // on this screen, and the missing Feet slot is reported through the log rather than
            // thrown.
            Application.LogCallback log = (text, trace, type) => errors.Add(text);
            Application.logMessageReceived += log;
            _equip.EquipItem(armours[1], new InventoryRecord { Id = 2, Name = "Arrows", EquipedCount = 12, Durability = 80 });
            _equip.EquipItem(armours[2], new InventoryRecord { Id = 3, Name = "Boots", EquipedCount = 1, Durability = 50 });
            Application.logMessageReceived -= log;
            var body = Jobs.EquipSlot(_screen, EquipReference.Body);
            // The body slot shows the item's sprite, named after the record, and the equipped
            // count as text.
            Assert.Equal("Arrows", body.SlotImage.sprite.name);
            Assert.Equal("12", body.GetComponentInChildren<Text>().text);
            Assert.Contains("Cant Show On Interface. Reference Slot Not Found. Feet", errors);

            // Pressing the slot unequips it: the Body key leaves EquipedItems, and the slot shows
            // the empty sprite. Its tint is Color.black / 2, which halves every channel including
            // alpha, giving (0, 0, 0, 0.5).
            body._button.Press();
            Assert.DoesNotContain(_equip.EquipedItems.Keys, x => x.EquipReference == EquipReference.Body);
            Assert.Equal("empty", body.SlotImage.sprite.name);
            Assert.Equal(Color.black / 2, body.SlotImage.color);

            // The helmet is equipped before a new screen is built, and that new screen must still
            // show it in the Head slot.
            _equip.EquipItem(armours[0], new InventoryRecord { Id = 1, Name = "Helmet", EquipedCount = 1, Durability = 30 });
            EngineHost.Build(() => _screen = Jobs.BuildEquipScreen());
            Assert.Equal("Helmet", Jobs.EquipSlot(_screen, EquipReference.Head).SlotImage.sprite.name);
        }

        [Fact]
        public void DurabilityOfAWornItemFillsItsSlotFromTheBalance()
        {
            var armours = BuildEquip();
            _equip.EquipItem(armours[0], new InventoryRecord { Id = 1, Name = "Helmet", EquipedCount = 1, Durability = 60 });
            // Worn by 30 from 60, the helmet keeps 30. The later 0.5 against a balance maximum of
            // 60 confirms this, so the first 0.25 is 30 against a maximum of 120. The colour
            // follows the fill, with red at 1 - 0.25 and green at 0.25.
            _equip.Wear(EquipReference.Head, 30);
            var fill = Jobs.FillOf(Jobs.EquipSlot(_screen, EquipReference.Head));
            Assert.Equal(0.25f, fill.fillAmount);
            Assert.Equal(new Color(0.75f, 0.25f, 0, 1), fill.color);

            // The screen is refreshed after the cache change, which gives 30 / 60 = 0.5. The Legs
            // slot, with nothing worn, keeps a clear fill colour.
            DataBaseManager.BalanceDataBase.InsertOrReplaceCache(new Armour { Id = 1, EquipReference = EquipReference.Head, Durability = 60 });
            _screen.RefreshDurability();
            Assert.Equal(0.5f, fill.fillAmount);
            Assert.Equal(Color.clear, Jobs.FillOf(Jobs.EquipSlot(_screen, EquipReference.Legs)).color);
        }

        [Fact]
        public void WeaponGoesIntoTheRightHandAndBackToThePool()
        {
            EquipVisualController hands = null;
            EngineHost.Build(() => hands = Jobs.BuildPlayerHands());
            // A ranged weapon named MakeshiftBow spawns the Bow model into the right hand at the
            // hand's origin. It moves every transform under the model to layer 30, turns on only
            // the third IK pair, and sets AttackType 2 and EquipedHand 1.
            hands.EquipWeapon(new Weapon { Name = "MakeshiftBow", AttackType = AttackType.Ranged });
            var bow = hands._weaponEquiped;
            Assert.Equal("Bow", bow.name);
            Assert.Same(hands.RightHand, bow.transform.parent);
            Assert.Equal(Vector3.zero, bow.transform.localPosition);
            Assert.All(bow.GetComponentsInChildren<Transform>(), t => Assert.Equal(30, t.gameObject.layer));
            Assert.Equal(new[] { false, false, true }, hands._IkManager.Pairs.Select(p => p.activeSelf));
            Assert.Equal(2, hands.Animator.GetInteger("AttackType"));
            Assert.Equal(1, hands.Animator.GetInteger("EquipedHand"));

            // Unequipping deactivates the model, takes it out of the hand, and resets AttackState
            // and EquipedHand to 0.
            hands.EquipWeapon(null);
            Assert.False(bow.activeSelf);
            Assert.NotSame(hands.RightHand, bow.transform.parent);
            Assert.Equal(0, hands.Animator.GetFloat("AttackState"));
            Assert.Equal(0, hands.Animator.GetInteger("EquipedHand"));

            // A second null weapon returns nothing more to the pool: two bows spawn as two models.
            hands.EquipWeapon(null);
            Assert.NotSame(SmartPool.Instance.Spawn("Items/Bow"), SmartPool.Instance.Spawn("Items/Bow"));
        }

        /// <summary>
        /// Each enabled interactable gets a listener that records its MenuName. The foreach
        /// variable is a fresh one on each pass, so every lambda records its own item.
        /// </summary>
        List<string> BuildUse(out SmartUseUIController menu)
        {
            SmartUseUIController built = null;
            EngineHost.Build(() => built = Jobs.BuildUseScene());
            menu = built;
            var used = new List<string>();
            foreach (var item in InteractableBase.Enabled.ToList())
                item.OnUse.AddListener(() => used.Add(item.MenuName));
            return used;
        }

        [Fact]
        public void UseStickOpensTheMenuOfTheClosestAndUsesTheHighlightedOption()
        {
            var used = BuildUse(out var menu);
            // Pushing the stick up opens the menu for the closest interactable. Option labels live
            // under child 1 and the buttons under child 0, and the first button starts selected.
            Jobs.PushUseStick(new Vector2(0, 1));
            var labels = menu.transform.GetChild(1).GetComponentsInChildren<Text>().Select(t => t.text);
            Assert.Equal(new[] { "Open", "Lock", "Search" }, labels);
            Assert.True(menu.transform.GetChild(0).GetChild(0).GetComponent<Button>().IsSelected);
            // Releasing the stick uses the highlighted option, hides the menu and leaves both
            // containers with no children.
            Jobs.PushUseStick(Vector2.zero);
            Assert.Equal(new[] { "Open" }, used);
            Assert.False(menu.gameObject.activeSelf);
            Assert.Equal(0, menu.transform.GetChild(0).childCount + menu.transform.GetChild(1).childCount);

            // Moved to x = 10, the trigger is closest to the campfire. The push alone uses it: no
            // release is needed, and the menu stays hidden.
            InteractionTrigger.Instance.transform.position = new Vector3(10, 0, 0);
            Jobs.PushUseStick(new Vector2(0, 1));
            Assert.Equal(new[] { "Open", "Campfire" }, used);
            Assert.False(menu.gameObject.activeSelf);
        }

        [Fact]
        public void StickDirectionChoosesTheOption()
        {
            var used = BuildUse(out _);
            // Each push is followed by a release, which is what uses the option. Right and
            // slightly down picks Lock, down-left picks Search, and mostly up picks Open.
            foreach (var stick in new[] { new Vector2(0.9f, -0.4f), new Vector2(-0.5f, -0.5f), new Vector2(0.2f, 0.8f) })
            {
                Jobs.PushUseStick(stick);
                Jobs.PushUseStick(Vector2.zero);
            }
            Assert.Equal(new[] { "Lock", "Search", "Open" }, used);
        }

        [Fact]
        public void StaminaBarShowsForThreeSecondsAndAFailedDrawTintsRed()
        {
            PlayerStaminaManager stamina = null;
            StaminaUIController hud = null;
            EngineHost.Build(() => hud = Jobs.BuildStaminaHud(stamina = new GameObject("Player", typeof(PlayerStats)).AddComponent<PlayerStaminaManager>()));
            // With restoring off, only draws change stamina, so the values below are exact.
            stamina.RestorePerSecond = 0;
            EngineHost.Step();
            var panel = hud.transform.GetChild(0).gameObject;
            Assert.False(panel.activeSelf);
            // Drawing 70 succeeds and shows the bar. After 2.9 s it is still up at 0.3, which fits
            // a full bar of 100.
            Assert.True(stamina.Drow(70));
            EngineHost.Run(2.9f);
            Assert.True(panel.activeSelf);
            Assert.Equal(0.3f, hud.GetComponentInChildren<Slider>().value, 3);
            // A draw of 40 with 30 left fails and sets the tint to _lowColor. It does not restart
            // the three seconds, so the bar hides 3.4 s after the successful draw.
            Assert.False(stamina.Drow(40));
            Assert.Equal(hud._lowColor, hud.tintImage.color);
            EngineHost.Run(0.5f);
            Assert.False(panel.activeSelf);
            // A failed draw while the bar is hidden does not set the low colour again. The earlier
            // tint has faded to clear 1.1 s after it began.
            Assert.False(stamina.Drow(40));
            Assert.NotEqual(hud._lowColor, hud.tintImage.color);
            EngineHost.Run(0.6f);
            Assert.Equal(Color.clear, hud.tintImage.color);
        }

        [Fact]
        public void TargetInfoHidesThreeSecondsAfterTheLastUpdate()
        {
            TargetInfoUIController info = null;
            EngineHost.Build(() => info = Jobs.BuildTargetInfo());
            var name = info.GetComponentInChildren<Text>();
            info.SetInto(0.8f, "Wolf");
            EngineHost.Run(2);
            // BarChanges at 2 s restarts the three-second window: 2.9 s later the name is still
            // shown with the new target, and at 3.1 s it hides. The three images read 1, 0.6 and
            // 0.4 in child order.
            info.BarChanges(0.4f, 0.6f, "Boar");
            EngineHost.Run(2.9f);
            Assert.True(name.enabled);
            Assert.Equal("Boar", name.text);
            Assert.Equal(new[] { 1, 0.6f, 0.4f }, info.GetComponentsInChildren<Image>().Select(i => i.fillAmount));
            EngineHost.Run(0.2f);
            Assert.False(name.enabled);
        }

        SettingsUIController _ui;

        /// <summary>
        /// Builds the settings screen on first use, and again after it is destroyed, because a
        /// destroyed Unity object tests false. The unload in the first settings test relies on this
        /// to get a screen built from the stored values.
        /// </summary>
        T Control<T>(string name)
        {
            if (!_ui)
            {
                GALMEZA.Reusable.SceneLoader.SceneLoader.IsActive = false; // not loading
                EngineHost.Build(() => _ui = Jobs.BuildSettings());
            }
            return _ui.transform.Find(name).GetComponent<T>();
        }

        [Fact]
        public void SettingsAreStoredForTheNextRunAndAutoResolutionFollowsTheFrameRate()
        {
            // Sound off and quality 4 apply at once: the volume is 0 and the quality level is 4
            // before any frame runs.
            Control<Toggle>("Sound").isOn = false;
            Control<Slider>("Sensitivity").value = 8;
            Control<Slider>("Quality").value = 4;
            Assert.Equal((0f, 4), (AudioListener.volume, QualitySettings.GetQualityLevel()));
            // Play hides the settings screen and shows the controller at index 1 of GameUIManager.
            Control<Button>("Play").Press();
            Assert.False(_ui.gameObject.activeSelf);
            Assert.True(GameUIManager.Instance.Controllers[1].Controller.gameObject.activeSelf);
            Control<Toggle>("Auto").isOn = true;
            // At 20 fps for 6.2 s, below the 33 to 59 band in which the resolution holds, auto
            // mode lowers 1920x1080 to 1555x874.
            EngineHost.Run(6.2f, 1f / 20);
            Assert.Equal((1555, 874), (Screen.width, Screen.height));
            Control<Toggle>("Auto").isOn = false;
            // With auto off, the slider value 1280 sets a width of 1280 and a height of 720,
            // keeping 16:9.
            Control<Slider>("Resolution").value = 0.25f;
            Control<Slider>("Resolution").value = 1280;
            Assert.Equal((1280, 720), (Screen.width, Screen.height));

            // Unloading destroys the screen, so the next Control call builds a new one, and that
            // screen must load the stored sound and sensitivity.
            EngineHost.UnloadScenes();
            Assert.False(Control<Toggle>("Sound").isOn);
            Assert.Equal(8, Control<Slider>("Sensitivity").value);
        }

        [Fact]
        public void AutoResolutionHoldsStillBetween33And59Fps()
        {
            Control<Toggle>("Auto").isOn = true;
            // About 3.1 s at each of 34, 45 and 58 fps, all inside the band, leaves the resolution
            // at 1920x1080.
            foreach (var fps in new[] { 34, 45, 58 })
                EngineHost.Run(3.1f, 1f / fps);
            Assert.Equal((1920, 1080), (Screen.width, Screen.height));
        }
    }
}
