/*
 * Runs the HUD jobs, each building a small scene inside EngineHost.Build, acting on it and
 * printing what changed. Equip shows slot sprites and durability bars, Weapon swaps hand models
 * and prints the IK pair and animator parameters, Use drives the radial use menu with the stick
 * axes, and Stamina tracks the bar and tint over time. Target times the target info bars, and
 * Settings works the settings controls, auto resolution and Play. Builders wire private fields
 * with EngineHost.SetField and register icons and item models as resources by path. Child creates
 * each object and also returns the existing Transform when asked for one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALMEZA.Game.DataBase;
using GALMEZA.Game.Enums;
using GALMEZA.Game.Interact;
using GALMEZA.Game.Person;
using GALMEZA.Game.Person.Equip;
using GALMEZA.Game.Person.Equip.UI;
using GALMEZA.Game.UI;
using GALMEZA.Portable.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

// The HUD jobs (README).
public static partial class Jobs
{
    public static void Equip(string[] args)
    {
        // The balance and icons are registered before Build, so the manager and screen find them
        // when they start.
        var armours = BuildEquipBalance();
        PlayerEquipManager manager = null;
        EquipSystemUIController screen = null;
        EngineHost.Build(() => { manager = new GameObject().AddComponent<PlayerEquipManager>(); screen = BuildEquipScreen(); });
        // For each slot in Slots this prints the sprite name, image color, count text, and the
        // fill amount to two decimals with its color.
        Action<string> print = step => Console.WriteLine(step + string.Concat(Slots.Select(r => EquipSlot(screen, r)).Select(s =>
            $"\n  {s.name}: {s.SlotImage.sprite?.name} {s.SlotImage.color} count=\"{s.GetComponentInChildren<Text>().text}\" fill={FillOf(s).fillAmount:F2} {FillOf(s).color}")));
        print("opened");
        // The armour index picks the Armour record, and Id = index + 1 matches its Id. The
        // durabilities 30, 80 and 50 sit against maxima of 120, 80 and 50.
        foreach (var (armour, name, count, durability) in new[] { (0, "Helmet", 1, 30), (1, "Arrows", 12, 80), (2, "Boots", 1, 50) })
            manager.EquipItem(armours[armour], new InventoryRecord { Id = armour + 1, Name = name, EquipedCount = count, Durability = durability });
        print("Helmet (30 of 120), 12 Arrows (80 of 80), Boots (Feet) put on");
        // Wearing Body by 40 leaves the Arrows at 40 of 80. If the bar shows durability over the
        // Armour maximum, it reads 0.50 after RefreshDurability, and the Helmet reads 0.25.
        manager.Wear(EquipReference.Body, 40);
        screen.RefreshDurability();
        print("Arrows worn down by 40; RefreshDurability");
        EquipSlot(screen, EquipReference.Head)._button.Press();
        print("Head slot pressed");
        // The engine steps between Destroy and the rebuild so the old screen is gone first. The
        // new screen then shows what it restores from the manager.
        UnityEngine.Object.Destroy(screen.gameObject);
        EngineHost.Step();
        EngineHost.Build(() => screen = BuildEquipScreen());
        print("a new screen opened");
    }

    /// <summary>
    /// Feet is not in the list, so the Boots get no slot, and EquipSlot cannot be asked for Feet.
    /// </summary>
    static readonly EquipReference[] Slots = { EquipReference.Head, EquipReference.Body, EquipReference.Legs };

    // The balance's Armour records (Head 120, Body 80, Feet 50) and the icons of Helmet, Arrows, Boots.
    public static Armour[] BuildEquipBalance()
    {
        DataBaseManager.BalanceDataBase.CreateConnection(null);
        // Ids run 1 to 3, matching the InventoryRecord ids Equip builds from the same indexes.
        var armours = new[] { (EquipReference.Head, 120), (EquipReference.Body, 80), (EquipReference.Feet, 50) }
            .Select((a, i) => new Armour { Id = i + 1, EquipReference = a.Item1, Durability = a.Item2 }).ToArray();
        foreach (var armour in armours)
            DataBaseManager.BalanceDataBase.InsertOrReplaceCache(armour);
        foreach (var item in new[] { "Helmet", "Arrows", "Boots" })
            EngineHost.RegisterResource("Icons/" + item, new Sprite { name = item });
        return armours;
    }

    // Slots for Head, Body, Legs (none for Feet); durability gradient red to green.
    public static EquipSystemUIController BuildEquipScreen()
    {
        var screen = new GameObject("EquipScreen").AddComponent<EquipSystemUIController>();
        var gradient = new Gradient();
        // The gradient goes from red at 0 to green at 1, with alpha 1 throughout.
        gradient.SetKeys(new[] { new GradientColorKey(Color.red, 0), new GradientColorKey(Color.green, 1) }, new[] { new GradientAlphaKey(1, 0) });
        EngineHost.SetField(screen, "DurabilityGradient", gradient);
        // Each reference in Slots gets a fill-bar slot and a default sprite named "empty", which
        // is what an empty slot prints.
        EngineHost.SetField(screen, "_wearSlots", Slots.Select(r => new EquipSystemUIController.PairSimpleUISlotEquipReference
            { Reference = r, Slot = BuildSlot(r.ToString(), screen.transform, true), DefaultSprite = new Sprite { name = "empty" } }).ToArray());
        return screen;
    }

    /// <summary>
    /// First throws InvalidOperationException for a reference without a slot, such as Feet.
    /// </summary>
    public static SimpleUISlot EquipSlot(EquipSystemUIController screen, EquipReference reference) =>
        ((EquipSystemUIController.PairSimpleUISlotEquipReference[])EngineHost.GetField(screen, "_wearSlots")).First(p => p.Reference == reference).Slot;

    /// <summary>
    /// This works only for slots built with fill true. Other slots have no ImageFillUIModule to
    /// read.
    /// </summary>
    public static Image FillOf(SimpleUISlot slot) => (Image)EngineHost.GetField(slot.GetModule<ImageFillUIModule>(), "_fillImage");

    // A slot: image, button, count text and (fill) a fill bar module.
    public static SimpleUISlot BuildSlot(string name, Transform parent, bool fill)
    {
        var slot = Child<SimpleUISlot>(parent, name);
        slot.SlotImage = slot.gameObject.AddComponent<Image>();
        slot._button = slot.gameObject.AddComponent<Button>();
        EngineHost.SetField(slot, "_text", Child<Text>(slot.transform, "Count"));
        if (fill)
            EngineHost.SetField(Child<ImageFillUIModule>(slot.transform, "Fill"), "_fillImage", Child<Image>(slot.transform.Find("Fill"), "Bar"));
        return slot;
    }

    /// <summary>
    /// SetParent is called without false, so world position is kept. A null parent leaves the
    /// object at the root.
    /// </summary>
    static T Child<T>(Transform parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        // Every GameObject already has a Transform and AddComponent cannot add a second one, so
        // the existing one is returned.
        return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
    }

    public static void Weapon(string[] args)
    {
        EquipVisualController hands = null;
        EngineHost.Build(() => hands = BuildPlayerHands());
        // "-" stands for unequipping, and a name ending in Bow makes the weapon Ranged.
        foreach (var name in args.Length > 0 ? args : new[] { "SkilfulAxe", "MakeshiftBow", "-", "SkilfulSword" })
        {
            var old = hands._weaponEquiped;
            hands.EquipWeapon(name == "-" ? null : new Weapon { Name = name, AttackType = name.EndsWith("Bow") ? AttackType.Ranged : AttackType.Melee });
            var model = hands._weaponEquiped;
            // Each line shows the new model's parent, local position and layers, the active IK
            // pair and the three animator parameters. If a model was replaced, it also shows where
            // it went.
            Console.WriteLine($"{name}: {(model ? $"{model.name} in {model.transform.parent.name} at {model.transform.localPosition}, layers " + string.Join(",", model.GetComponentsInChildren<Transform>().Select(t => t.gameObject.layer)) : "none")}; " +
                $"IK {hands._IkManager.Pairs.First(p => p.activeSelf).name}; AttackState={hands.Animator.GetFloat("AttackState")} AttackType={hands.Animator.GetInteger("AttackType")} EquipedHand={hands.Animator.GetInteger("EquipedHand")}" +
                (old ? $"; {old.name} in the pool (active={old.activeSelf}, under {old.transform.parent.name})" : ""));
        }
    }

    // HandsIK (a pair per AttackType) beside Body (Animator, EquipVisualController, RightHand); Items/Axe, Items/Bow.
    public static EquipVisualController BuildPlayerHands()
    {
        var player = new GameObject("Player");
        var ik = Child<HandsIKManager>(player.transform, "HandsIK");
        // There is one child per AttackType name, and the print picks the first active one.
        ik.Pairs = Enum.GetNames(typeof(AttackType)).Select(n => Child<Transform>(ik.transform, n).gameObject).ToArray();
        var hands = Child<Animator>(player.transform, "Body").gameObject.AddComponent<EquipVisualController>();
        hands.RightHand = Child<Transform>(hands.transform, "RightHand");
        hands.RightHand.localPosition = new Vector3(0.3f, 1.2f, 0.2f);
        hands.Reset();
        foreach (var model in new[] { "Axe", "Bow" })
            EngineHost.RegisterResource("Items/" + model, EngineHost.BuildAsset(() => Child<Transform>(new GameObject(model).transform, "Mesh").parent.gameObject));
        return hands;
    }

    public static void Use(string[] args)
    {
        // Two arguments set the stick. They are parsed with the current culture's number format.
        var stick = args.Length > 1 ? new Vector2(float.Parse(args[0]), float.Parse(args[1])) : new Vector2(1, -0.5f);
        SmartUseUIController menu = null;
        EngineHost.Build(() => menu = BuildUseScene());
        // The chest is at x 1 and the campfire at x 10, so standing at 0 and then at 10 puts a
        // different interactable nearest.
        foreach (var x in new[] { 0, 10 })
        {
            InteractionTrigger.Instance.transform.position = new Vector3(x, 0, 0);
            PushUseStick(stick);
            var texts = (List<Text>)EngineHost.GetField(menu, "_spawnedTexts");
            Console.WriteLine($"at x={x}, stick {stick}: menu active={menu.gameObject.activeSelf} " + string.Join(" ",
                ((List<SimpleUISlot>)EngineHost.GetField(menu, "_spawnedButtons")).Select((b, i) => texts[i].text + b.transform.localPosition + (b._button.IsSelected ? "*" : ""))));
            PushUseStick(Vector2.zero);
            // Child 0 is Buttons and child 1 is Labels, in the order BuildUseScene creates them.
            Console.WriteLine($"released: menu active={menu.gameObject.activeSelf}, buttons+labels on it: {menu.transform.GetChild(0).childCount + menu.transform.GetChild(1).childCount}");
        }
    }

    public static void PushUseStick(Vector2 stick)
    {
        Input.SetAxis("Use X Axis", stick.x);
        Input.SetAxis("Use Y Axis", stick.y);
        // Each axis change is followed by 0.1 s of running so the menu can react before the next
        // read.
        EngineHost.Run(0.1f);
    }

    // The radial menu; a chest at x=1 (Open, Lock, Search; Repair inactive), a campfire at x=10.
    public static SmartUseUIController BuildUseScene()
    {
        new GameObject("Player").AddComponent<InteractionTrigger>();
        var manager = new GameObject("UseManager", typeof(ScreenUseController));
        // The menu, chest and campfire have no parent and sit at the scene root.
        var menu = Child<SmartUseUIController>(null, "UseMenu");
        EngineHost.SetField(manager.AddComponent<SmartUseController>(), "_uiController", menu);
        EngineHost.SetField(menu, "_backgroundsRoot", Child<RadialLayout>(menu.transform, "Buttons").transform);
        EngineHost.SetField(menu, "_optionsRoot", Child<RadialLayout>(menu.transform, "Labels").transform);
        // The slot prefab is built without a fill bar, since the menu options have none.
        EngineHost.SetField(menu, "_backgroundPrefab", EngineHost.BuildAsset(() => BuildSlot("Option", null, false).gameObject).GetComponent<SimpleUISlot>());
        EngineHost.SetField(menu, "_optionPrefab", EngineHost.BuildAsset(() => Child<Text>(null, "Label").gameObject).GetComponent<Text>());
        var chest = Child<InteractableStateMachine>(null, "Chest");
        chest.Options = new[] { "Open", "Lock", "Search", "Repair" }.Select(n => Child<InteractableBase>(chest.transform, n)).ToArray();
        // Repair stays in Options but is inactive, so it can show whether inactive options are
        // left out of the menu.
        chest.Options[3].gameObject.SetActive(false);
        var fire = Child<InteractableBase>(null, "Campfire");
        chest.transform.position = new Vector3(1, 0, 0);
        fire.transform.position = new Vector3(10, 0, 0);
        // Every option, the chest and the campfire take their object name as their menu name.
        foreach (var item in chest.Options.Append(chest).Append(fire))
            item.MenuName = item.name;
        return menu;
    }

    public static void Stamina(string[] args)
    {
        PlayerStaminaManager stamina = null;
        StaminaUIController hud = null;
        EngineHost.Build(() => hud = BuildStaminaHud(stamina = new GameObject("Player", typeof(PlayerStats)).AddComponent<PlayerStaminaManager>()));
        // There are 26 half-second steps, 13 s in all, with a draw of 40 in each of the first
        // three.
        for (int step = 1; step <= 26; step++)
        {
            if (step <= 3)
                Console.WriteLine("draw 40: " + stamina.Drow(40));
            EngineHost.Run(0.5f, 0.05f);
            // The panel is child 0. GetComponentInChildren(true) finds the bar even while the
            // panel is inactive.
            Console.WriteLine($"t={step * 0.5f:F1}s panel active={hud.transform.GetChild(0).gameObject.activeSelf} bar={hud.GetComponentInChildren<Slider>(true).value:F2} tint={hud.tintImage.color}");
        }
    }

    // StaminaUIController: Panel with its bar (a Slider), a clear screen tint.
    public static StaminaUIController BuildStaminaHud(PlayerStaminaManager player)
    {
        var hud = Child<StaminaUIController>(null, "StaminaHud");
        EngineHost.SetField(hud, "_panel", Child<Transform>(hud.transform, "Panel").gameObject);
        // The bar is placed under the Panel object, child 0, so hiding the panel hides the bar
        // too.
        EngineHost.SetField(hud, "_fillImage", Child<Slider>(hud.transform.GetChild(0), "Bar"));
        hud.tintImage = Child<Image>(hud.transform, "Tint");
        hud.tintImage.color = Color.clear;
        return hud;
    }

    public static void Target(string[] args)
    {
        var name = args.Length > 0 ? args[0] : "Wolf";
        TargetInfoUIController info = null;
        EngineHost.Build(() => info = BuildTargetInfo());
        Action<string> print = step => Console.WriteLine(step + ": " + string.Join(" ", info.GetComponentsInChildren<Graphic>(true)
            .Select(g => $"{g.name}={(g is Text t ? t.text : ((Image)g).fillAmount.ToString("F2"))}{(g.enabled && g.gameObject.activeSelf ? "" : "(hidden)")}")));
        print("opened");
        info.SetInto(0.8f, name);
        print("SetInto(0.8)");
        EngineHost.Run(2);
        info.BarChanges(0.4f, 0.6f, name);
        print("2 s later, BarChanges(0.4, 0.6)");
        // The last two prints come 2.9 s and 3.1 s after BarChanges, so a timed change between
        // those points shows as a difference.
        EngineHost.Run(2.9f);
        print("2.9 s later");
        EngineHost.Run(0.2f);
        print("3.1 s later");
    }

    public static TargetInfoUIController BuildTargetInfo()
    {
        var info = Child<TargetInfoUIController>(null, "TargetInfo");
        // The field names must match the controller's private fields exactly, and each image is
        // named after its field.
        foreach (var field in new[] { "backGroung", "fillBar", "tameFillBar" })
            EngineHost.SetField(info, field, Child<Image>(info.transform, field));
        EngineHost.SetField(info, "targetName", Child<Text>(info.transform, "Name"));
        return info;
    }

    public static void Settings(string[] args)
    {
        SettingsUIController ui = null;
        EngineHost.Build(() => ui = BuildSettings());
        // Controls are found by child name, matching the names given in BuildSettings.
        Func<string, Selectable> control = name => ui.transform.Find(name).GetComponent<Selectable>();
        Func<string> show = () => $"sound={((Toggle)control("Sound")).isOn} sensitivity={((Slider)control("Sensitivity")).value} quality={((Slider)control("Quality")).value}";
        Func<string> applied = () => $"applied volume={AudioListener.volume} quality level={QualitySettings.GetQualityLevel()}";
        Console.WriteLine($"opened: {show()}; {applied()}");
        ((Toggle)control("Sound")).isOn = (args.Length > 0 ? args[0] : "off") == "on";
        Console.WriteLine($"sound set: {applied()}");
        ((Slider)control("Sensitivity")).value = args.Length > 1 ? int.Parse(args[1]) : 8;
        Console.WriteLine($"sensitivity set: {applied()}");
        ((Slider)control("Quality")).value = args.Length > 2 ? int.Parse(args[2]) : 4;
        Console.WriteLine($"set: {show()}; stored {PlayerPrefs.GetString("Settings")}; {applied()}");
        ((Toggle)control("Auto")).isOn = true;
        // Each pass runs 3 s at a frame time of 1/fps: twice at 20 fps, then 45, then 90, so auto
        // resolution sees low and then high frame rates.
        foreach (var fps in new[] { 20, 20, 45, 90 })
        {
            EngineHost.Run(3, 1f / fps);
            Console.WriteLine($"auto, 3 s at {fps} fps: {Screen.width}x{Screen.height}");
        }
        ((Toggle)control("Auto")).isOn = false;
        ((Slider)control("Resolution")).value = 0.5f;
        Console.WriteLine($"resolution slider at 0.5: {Screen.width}x{Screen.height}");
        ((Slider)control("Resolution")).value = 1280;
        Console.WriteLine($"resolution slider at 1280: {Screen.width}x{Screen.height}");
        ((Button)control("Play")).Press();
        Console.WriteLine("Play: " + string.Join(", ", GameUIManager.Instance.Controllers.Select(c => c.Controller.name + " active=" + c.Controller.gameObject.activeSelf)));
    }

    // GameUIManager over Settings (controls wired as the scene wires them) and Level; ResolutionManager on 1920x1080.
    public static SettingsUIController BuildSettings()
    {
        // The screen starts at 1920x1080 so the resolution changes have a known base.
        Screen.SetResolution(1920, 1080, true);
        var ui = Child<SettingsUIController>(null, "Settings");
        // GameUIManager holds two controllers, so the Play print shows which of Settings and Level
        // ends up active.
        Child<GameUIManager>(null, "GameUI").Controllers = new[] { new GameUIManager.NamedController { Name = ControllerNames.SettingsUIController, Controller = ui },
            new GameUIManager.NamedController { Name = ControllerNames.LevelController, Controller = Child<SimpleUIController>(null, "Level") } };
        var resolution = Child<ResolutionManager>(null, "Resolution");
        // Add creates the control, stores it in the given private field if one is named, and calls
        // set with the control whenever a Toggle or Slider changes. max is applied to sliders
        // only. A Button matches neither case, so its null set is never used.
        T Add<T>(string name, string field, Action<T> set, float max = 1) where T : Selectable
        {
            var control = Child<T>(ui.transform, name);
            if (field != null)
                EngineHost.SetField(ui, field, control);
            (control as Toggle)?.onValueChanged.AddListener(_ => set(control));
            if (control is Slider slider)
            {
                slider.maxValue = max;
                slider.onValueChanged.AddListener(_ => set(control));
            }
            return control;
        }
        Add<Toggle>("Sound", "soundToggle", ui.SetSound);
        Add<Slider>("Sensitivity", "sensitivitySlider", ui.SetSensitivity, 10);
        Add<Slider>("Quality", "graphicsQualitySlider", ui.SetGraphicLevel, 5);
        // Auto and Resolution are not bound to fields. They act only through their listeners.
        Add<Toggle>("Auto", null, ui.SetAutOResolution);
        Add<Slider>("Resolution", null, resolution.UpdateResolution);
        Add<Button>("Play", null, null).onClick.AddListener(ui.Play);
        return ui;
    }
}
