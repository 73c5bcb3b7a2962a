using System;
using System.Globalization;
using System.Linq;
using GALMEZA.Game.DataBase;
using GALMEZA.Game.Shop;
using GALMEZA.Services.DailyBonus;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Jobs
{
    /// <summary>dailybonus [next]: the DailyBonusController wakes (a first start stamps today's midnight); with
    /// "next" the bonus is taken (NextDay). Prints the day, the show time, the DailyBonus scene, the reminder and
    /// the day's reward.</summary>
    public static void DailyBonus(string[] args)
    {
        PrintPendingNotifications("pending at start");
        var controller = BuildDailyBonus();
        EngineHost.Run(0.1f);
        PrintDailyBonus("start");
        controller.enabled = false;
        controller.enabled = true;
        EngineHost.Run(0.1f);
        Console.WriteLine($"enabled again: DailyBonus scene loads so far {DailyBonusSceneLoads}");
        if (args.Length > 0 && args[0] == "next")
        {
            DailyBonusData.NextDay();
            PrintDailyBonus("next day");
        }
        PrintPendingNotifications("pending at the end");
    }

    /// <summary>reminder key title message seconds: a SavedNotification created as the game creates one (scheduled
    /// once per key); prints the id stored under the key and the notifications pending on the device.</summary>
    public static void Reminder(string[] args)
    {
        if (args.Length < 4)
        {
            Console.WriteLine("usage: reminder <key> <title> <message> <seconds>");
            return;
        }
        new SavedNotification(args[0], args[1], args[2], int.Parse(args[3], CultureInfo.InvariantCulture));
        Console.WriteLine($"stored notification id under {args[0]}: {PlayerPrefs.GetInt(args[0], -1)}");
        PrintPendingNotifications("pending");
    }

    static void PrintPendingNotifications(string when)
    {
        var pending = SA.Common.Pattern.Singleton<AndroidNotificationManager>.Instance.Scheduled;
        Console.WriteLine($"{when}: {pending.Count} notification(s)");
        foreach (var n in pending)
            Console.WriteLine($"  #{n.Id} \"{n.Title}\" fires {n.FireDate:yyyy-MM-dd HH:mm:ss}");
    }

    public static int DailyBonusSceneLoads;

    /// <summary>A new run: the balance with the week's rewards (ShopId 9001..9007, as BalanceLoader would
    /// have stored them), the DailyBonus scene and the scene object holding DailyBonusController.</summary>
    public static DailyBonusController BuildDailyBonus()
    {
        DataBaseManager.BalanceDataBase.CloseConnection();
        if (!DataBaseManager.BalanceDataBase.GetCachedTableOrCreate<ShopBalance>().Any())
            for (int day = 1; day <= 7; day++)
                DataBaseManager.BalanceDataBase.InsertOrReplaceCache(new ShopBalance { Id = day, ShopId = 9000 + day });
        DailyBonusSceneLoads = 0;
        EngineHost.RegisterScene("DailyBonus", () =>
        {
            DailyBonusSceneLoads++;
            new GameObject("DailyBonusWindow");
        });
        DailyBonusController controller = null;
        EngineHost.Build(() => controller = new GameObject("DailyBonus").AddComponent<DailyBonusController>());
        return controller;
    }

    static void PrintDailyBonus(string when)
    {
        var reward = DailyBonusData.GetBalance(DailyBonusData.WeekDay);
        Console.WriteLine($"{when}: day {DailyBonusData.CurrentDay} (week day {DailyBonusData.WeekDay}), " +
                          $"show time {DailyBonusData.time.StartTime:yyyy-MM-dd HH:mm}, " +
                          $"DailyBonus scene {(SceneManager.GetSceneByName("DailyBonus").isLoaded ? "loaded" : "not loaded")}, " +
                          $"reminder id {DailyBonusData._notification.NotificationId} " +
                          $"({SA.Common.Pattern.Singleton<AndroidNotificationManager>.Instance.Scheduled.Count} pending), " +
                          $"reward {(reward == null ? "none" : "ShopId " + reward.ShopId)}");
    }
}
