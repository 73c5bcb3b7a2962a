using System;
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
