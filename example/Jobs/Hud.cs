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

public static partial class Jobs
{
    /// <summary>equip: items put on, worn down, taken off by a press on their slot; a screen opened later.</summary>
    public static void Equip(string[] args)
    {
        var armours = BuildEquipBalance();
        PlayerEquipManager manager = null;
        EquipSystemUIController screen = null;
        EngineHost.Build(() => { manager = new GameObject("Player").AddComponent<PlayerEquipManager>(); screen = BuildEquipScreen(); });
        Action<string> print = step => Console.WriteLine(step + "\n  " + string.Join("\n  ", Slots.Select(r => ShowSlot(EquipSlot(screen, r)))));
        print("opened");
        manager.EquipItem(armours[0], new InventoryRecord { Id = 1, Name = "Helmet", EquipedCount = 1, Durability = 30 });
        manager.EquipItem(armours[1], new InventoryRecord { Id = 2, Name = "Arrows", EquipedCount = 12, Durability = 80 });
        manager.EquipItem(armours[2], new InventoryRecord { Id = 3, Name = "Boots", EquipedCount = 1, Durability = 50 });
        print("Helmet (30 of 120), 12 Arrows (80 of 80) and Boots (Feet) put on");
        manager.Wear(EquipReference.Body, 40);
        screen.RefreshDurability();
        print("Arrows worn down by 40; RefreshDurability");
        EquipSlot(screen, EquipReference.Head)._button.Press();
        print("Head slot pressed");
        UnityEngine.Object.Destroy(screen.gameObject);
        EngineHost.Step();
        EngineHost.Build(() => screen = BuildEquipScreen());
        print("a new screen opened");
    }

    static readonly EquipReference[] Slots = { EquipReference.Head, EquipReference.Body, EquipReference.Legs };

    /// <summary>Armour records in the balance (1 Head 120, 2 Body 80, 3 Feet 50) and icons for Helmet, Arrows, Boots.</summary>
    public static Armour[] BuildEquipBalance()
    {
        DataBaseManager.BalanceDataBase.CreateConnection(null);
        var armours = new[] { (1, EquipReference.Head, 120, "Helmet"), (2, EquipReference.Body, 80, "Arrows"), (3, EquipReference.Feet, 50, "Boots") }
            .Select(a => new Armour { Id = a.Item1, EquipReference = a.Item2, Durability = a.Item3 }).ToArray();
        foreach (var armour in armours)
            DataBaseManager.BalanceDataBase.InsertOrReplaceCache(armour);
        foreach (var item in new[] { "Helmet", "Arrows", "Boots" })
            EngineHost.RegisterResource("Icons/" + item, new Sprite { name = item });
        return armours;
    }

    /// <summary>The screen: slots for Head, Body, Legs (none for Feet), a red-to-green durability gradient.</summary>
    public static EquipSystemUIController BuildEquipScreen()
    {
        var screen = new GameObject("EquipScreen").AddComponent<EquipSystemUIController>();
        var gradient = new Gradient();
        gradient.SetKeys(new[] { new GradientColorKey(Color.red, 0), new GradientColorKey(Color.green, 1) }, new[] { new GradientAlphaKey(1, 0) });
        EngineHost.SetField(screen, "DurabilityGradient", gradient);
        EngineHost.SetField(screen, "_wearSlots", Slots.Select(r => new EquipSystemUIController.PairSimpleUISlotEquipReference
            { Reference = r, Slot = BuildSlot(r + "Slot", screen.transform, true), DefaultSprite = new Sprite { name = "empty" } }).ToArray());
        return screen;
    }

    public static SimpleUISlot EquipSlot(EquipSystemUIController screen, EquipReference reference) =>
        ((EquipSystemUIController.PairSimpleUISlotEquipReference[])EngineHost.GetField(screen, "_wearSlots")).First(p => p.Reference == reference).Slot;

    /// <summary>A slot: image, button, count text and, with fill, a fill bar module.</summary>
    public static SimpleUISlot BuildSlot(string name, Transform parent, bool fill)
    {
        var slot = Child<SimpleUISlot>(parent, name);
        slot.SlotImage = slot.gameObject.AddComponent<Image>();
        slot._button = slot.gameObject.AddComponent<Button>();
        EngineHost.SetField(slot, "_text", Child<Text>(slot.transform, "Count"));
        if (fill)
            EngineHost.SetField(Child<ImageFillUIModule>(slot.transform, "Fill"), "_fillImage", slot.transform.Find("Fill").gameObject.AddComponent<Image>());
        return slot;
    }

    static T Child<T>(Transform parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
    }

    public static Image FillOf(SimpleUISlot slot) => (Image)EngineHost.GetField(slot.GetModule<ImageFillUIModule>(), "_fillImage");

    static string ShowSlot(SimpleUISlot slot) =>
        $"{slot.name}: {slot.SlotImage.sprite?.name} {slot.SlotImage.color} count=\"{slot.GetComponentInChildren<Text>().text}\" fill={FillOf(slot).fillAmount:F2} {FillOf(slot).color}";

    /// <summary>weapon [name...]: EquipWeapon for each ("-": none); default SkilfulAxe MakeshiftBow - SkilfulSword (no model).</summary>
    public static void Weapon(string[] args)
    {
        EquipVisualController hands = null;
        EngineHost.Build(() => hands = BuildPlayerHands());
        foreach (var name in args.Length > 0 ? args : new[] { "SkilfulAxe", "MakeshiftBow", "-", "SkilfulSword" })
        {
            var model = hands._weaponEquiped;
            hands.EquipWeapon(name == "-" ? null : new Weapon { Name = name, AttackType = name.EndsWith("Bow") ? AttackType.Ranged : AttackType.Melee });
            if (model)
                Console.WriteLine($"  {model.name} in the pool: active={model.activeSelf} parent={model.transform.parent.name}");
            model = hands._weaponEquiped;
            Console.WriteLine($"{name}: {(model ? $"{model.name} in {model.transform.parent.name} at {model.transform.localPosition}, layers " + string.Join(",", model.GetComponentsInChildren<Transform>().Select(t => t.gameObject.layer)) : "nothing in hand")}; " +
                $"IK pair {hands._IkManager.Pairs.First(p => p.activeSelf).name}; AttackState={hands.Animator.GetFloat("AttackState")} AttackType={hands.Animator.GetInteger("AttackType")} EquipedHand={hands.Animator.GetInteger("EquipedHand")}");
        }
    }

    /// <summary>The player: Body (Animator, EquipVisualController, RightHand) beside HandsIK (a pair per AttackType);
    /// the models Items/Axe and Items/Bow in Resources.</summary>
    public static EquipVisualController BuildPlayerHands()
    {
        var player = new GameObject("Player");
        var ik = Child<HandsIKManager>(player.transform, "HandsIK");
        ik.Pairs = Enum.GetNames(typeof(AttackType)).Select(n => Child<Transform>(ik.transform, n).gameObject).ToArray();
        var hands = Child<Animator>(player.transform, "Body").gameObject.AddComponent<EquipVisualController>();
        hands.RightHand = Child<Transform>(hands.transform, "RightHand");
        hands.RightHand.localPosition = new Vector3(0.3f, 1.2f, 0.2f);
        hands.Reset();
        foreach (var model in new[] { "Axe", "Bow" })
            EngineHost.RegisterResource("Items/" + model, EngineHost.BuildAsset(() => Child<Transform>(new GameObject(model).transform, "Mesh").parent.gameObject));
        return hands;
    }

    /// <summary>use [x y]: the use stick pushed to (x, y) (default 1 -0.5) and released beside a chest, then a campfire.</summary>
    public static void Use(string[] args)
    {
        var stick = args.Length > 1 ? new Vector2(float.Parse(args[0]), float.Parse(args[1])) : new Vector2(1, -0.5f);
        SmartUseUIController menu = null;
        EngineHost.Build(() => menu = BuildUseScene());
        foreach (var place in new[] { 0f, 10f })
        {
            InteractionTrigger.Instance.transform.position = new Vector3(place, 0, 0);
            PushUseStick(stick);
            var buttons = (List<SimpleUISlot>)EngineHost.GetField(menu, "_spawnedButtons");
            var texts = (List<Text>)EngineHost.GetField(menu, "_spawnedTexts");
            Console.WriteLine($"x={place}, stick at {stick}: menu {(menu.gameObject.activeSelf ? "open" : "closed")}: " +
                string.Join(" ", buttons.Select((b, i) => texts[i].text + b.transform.localPosition + (b._button.IsSelected ? " (highlighted)" : ""))));
            PushUseStick(Vector2.zero);
            Console.WriteLine($"released: menu {(menu.gameObject.activeSelf ? "open" : "closed")}, buttons and labels left on it: {menu.transform.GetChild(0).childCount + menu.transform.GetChild(1).childCount}");
        }
    }

    public static void PushUseStick(Vector2 stick)
    {
        Input.SetAxis("Use X Axis", stick.x);
        Input.SetAxis("Use Y Axis", stick.y);
        EngineHost.Run(0.1f);
    }

    /// <summary>Player (InteractionTrigger), UseManager (ScreenUseController, SmartUseController), the radial menu with
    /// pooled button and label prefabs, a chest at x=1 (Open, Lock, Search; Repair inactive), a campfire at x=10.</summary>
    public static SmartUseUIController BuildUseScene()
    {
        new GameObject("Player").AddComponent<InteractionTrigger>();
        var manager = new GameObject("UseManager");
        manager.AddComponent<ScreenUseController>();
        var menu = Child<SmartUseUIController>(null, "UseMenu");
        EngineHost.SetField(manager.AddComponent<SmartUseController>(), "_uiController", menu);
        EngineHost.SetField(menu, "_backgroundsRoot", Child<RadialLayout>(menu.transform, "Buttons").transform);
        EngineHost.SetField(menu, "_optionsRoot", Child<RadialLayout>(menu.transform, "Labels").transform);
        EngineHost.SetField(menu, "_backgroundPrefab", EngineHost.BuildAsset(() => BuildSlot("OptionButton", null, false).gameObject).GetComponent<SimpleUISlot>());
        EngineHost.SetField(menu, "_optionPrefab", EngineHost.BuildAsset(() => Child<Text>(null, "OptionLabel").gameObject).GetComponent<Text>());
        var chest = Child<InteractableStateMachine>(null, "Chest");
        chest.transform.position = new Vector3(1, 0, 0);
        chest.Options = new[] { "Open", "Lock", "Search", "Repair" }.Select(n => Child<InteractableBase>(chest.transform, n)).ToArray();
        chest.Options[3].gameObject.SetActive(false);
        var fire = Child<InteractableBase>(null, "Campfire");
        fire.transform.position = new Vector3(10, 0, 0);
        foreach (var item in chest.Options.Append(chest).Append(fire))
            item.MenuName = item.name;
        return menu;
    }

    /// <summary>stamina: 40 drawn three times (the third fails), then rest; the HUD every half second.</summary>
    public static void Stamina(string[] args)
    {
        PlayerStaminaManager stamina = null;
        StaminaUIController hud = null;
        EngineHost.Build(() => hud = BuildStaminaHud(stamina = new GameObject("Player", typeof(PlayerStats)).AddComponent<PlayerStaminaManager>()));
        for (int step = 1; step <= 26; step++)
        {
            if (step <= 3)
                Console.WriteLine($"draw 40: {(stamina.Drow(40) ? "done" : "failed")}");
            EngineHost.Run(0.5f, 0.05f);
            Console.WriteLine($"t={step * 0.5f:F1}s " + ShowStamina(hud));
        }
    }

    /// <summary>StaminaUIController with its panel, bar (a Slider) and a clear screen tint.</summary>
    public static StaminaUIController BuildStaminaHud(PlayerStaminaManager player)
    {
        var hud = Child<StaminaUIController>(null, "StaminaHud");
        EngineHost.SetField(hud, "_panel", Child<Transform>(hud.transform, "Panel").gameObject);
        EngineHost.SetField(hud, "_fillImage", Child<Slider>(hud.transform.GetChild(0), "Bar"));
        hud.tintImage = Child<Image>(hud.transform, "Tint");
        hud.tintImage.color = Color.clear;
        return hud;
    }

    public static string ShowStamina(StaminaUIController hud) =>
        $"panel {(hud.transform.GetChild(0).gameObject.activeSelf ? "shown" : "hidden")} bar={hud.GetComponentInChildren<Slider>(true).value:F2} tint={hud.tintImage.color}";

    /// <summary>target [name]: SetInto, BarChanges 2 s later, then 2.9 s and 3.1 s later.</summary>
    public static void Target(string[] args)
    {
        var name = args.Length > 0 ? args[0] : "Wolf";
        TargetInfoUIController info = null;
        EngineHost.Build(() => info = BuildTargetInfo());
        Console.WriteLine("opened: " + ShowTarget(info));
        info.SetInto(0.8f, name);
        Console.WriteLine($"SetInto(0.8, {name}): " + ShowTarget(info));
        EngineHost.Run(2);
        info.BarChanges(0.4f, 0.6f, name);
        Console.WriteLine($"2 s later BarChanges(0.4, 0.6, {name}): " + ShowTarget(info));
        foreach (var wait in new[] { 2.9f, 0.2f })
        {
            EngineHost.Run(wait);
            Console.WriteLine($"{wait} s later: " + ShowTarget(info));
        }
    }

    /// <summary>TargetInfoUIController with its background, health and tame bars and name text.</summary>
    public static TargetInfoUIController BuildTargetInfo()
    {
        var info = Child<TargetInfoUIController>(null, "TargetInfo");
        foreach (var field in new[] { "backGroung", "fillBar", "tameFillBar" })
            EngineHost.SetField(info, field, Child<Image>(info.transform, field));
        EngineHost.SetField(info, "targetName", Child<Text>(info.transform, "Name"));
        return info;
    }

    public static string ShowTarget(TargetInfoUIController info) =>
        string.Join(" ", info.GetComponentsInChildren<Graphic>(true).Select(g =>
            $"{g.name}={(g is Text t ? t.text : ((Image)g).fillAmount.ToString("F2"))}{(g.enabled && g.gameObject.activeSelf ? "" : "(hidden)")}"));

    /// <summary>settings [on|off sensitivity quality]: the panel opens with the stored values, they are set (default
    /// off 8 4), Play; the auto resolution at 20, 20, 45, 90 fps; the resolution slider at 0.5.</summary>
    public static void Settings(string[] args)
    {
        SettingsUIController ui = null;
        EngineHost.Build(() => ui = BuildSettings());
        Func<string> show = () => string.Join(" ", ui.GetComponentsInChildren<Selectable>().Where(s => !(s is Button)).Select(s => s.name + "=" + (s is Toggle t ? t.isOn : ((Slider)s).value)));
        Console.WriteLine("opened: " + show());
        ui.transform.Find("Sound").GetComponent<Toggle>().isOn = (args.Length > 0 ? args[0] : "off") == "on";
        ui.transform.Find("Sensitivity").GetComponent<Slider>().value = args.Length > 1 ? int.Parse(args[1]) : 8;
        ui.transform.Find("Quality").GetComponent<Slider>().value = args.Length > 2 ? int.Parse(args[2]) : 4;
        Console.WriteLine($"set: {show()}; stored: {JsonUtility.ToJson(SettingsController.Instance.SettingsDefault)}; volume={AudioListener.volume} quality={QualitySettings.GetQualityLevel()}");
        ui.transform.Find("Auto").GetComponent<Toggle>().isOn = true;
        foreach (var fps in new[] { 20, 20, 45, 90 })
        {
            EngineHost.Run(3, 1f / fps);
            Console.WriteLine($"auto, 3 s at {fps} fps: screen {Screen.width}x{Screen.height}");
        }
        ui.transform.Find("Auto").GetComponent<Toggle>().isOn = false;
        ui.transform.Find("Resolution").GetComponent<Slider>().value = 0.5f;
        Console.WriteLine($"resolution slider at 0.5: screen {Screen.width}x{Screen.height}");
        ui.transform.Find("Play").GetComponent<Button>().Press();
        Console.WriteLine("Play: " + string.Join(" ", GameUIManager.Instance.Controllers.Select(c => c.Controller.name + (c.Controller.gameObject.activeSelf ? " shown" : " hidden"))));
    }

    /// <summary>GameUIManager over the settings panel (controls wired as the scene wires them) and the level panel;
    /// ResolutionManager on a 1920x1080 screen.</summary>
    public static SettingsUIController BuildSettings()
    {
        Screen.SetResolution(1920, 1080, true);
        var ui = Child<SettingsUIController>(null, "Settings");
        Child<GameUIManager>(null, "GameUI").Controllers = new[] { (ControllerNames.SettingsUIController, (UIController)ui), (ControllerNames.LevelController, Child<SimpleUIController>(null, "Level")) }
            .Select(c => new GameUIManager.NamedController { Name = c.Item1, Controller = c.Item2 }).ToArray();
        var resolution = Child<ResolutionManager>(null, "Resolution");
        Toggle AddToggle(string name, string field, Action<Toggle> set)
        {
            var toggle = Child<Toggle>(ui.transform, name);
            if (field != null) EngineHost.SetField(ui, field, toggle);
            toggle.onValueChanged.AddListener(_ => set(toggle));
            return toggle;
        }
        Slider AddSlider(string name, string field, float max, Action<Slider> set)
        {
            var slider = Child<Slider>(ui.transform, name);
            if (field != null) EngineHost.SetField(ui, field, slider);
            slider.maxValue = max;
            slider.onValueChanged.AddListener(_ => set(slider));
            return slider;
        }
        AddToggle("Sound", "soundToggle", ui.SetSound);
        AddSlider("Sensitivity", "sensitivitySlider", 10, ui.SetSensitivity);
        AddSlider("Quality", "graphicsQualitySlider", 5, ui.SetGraphicLevel);
        AddToggle("Auto", null, ui.SetAutOResolution);
        AddSlider("Resolution", null, 1, resolution.UpdateResolution);
        Child<Button>(ui.transform, "Play").onClick.AddListener(ui.Play);
        return ui;
    }
}
