using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Firebase.Messaging;
using Firebase.RemoteConfig;
using GALMEZA.Services.Push;
using GALMEZA.Services.Push.Data;
using UnityEngine;

public static partial class Jobs
{
    /// <summary>remoteconfig [values.json]: FirebaseRemoteConfigController starts and fetches; prints each key,
    /// GetString of it and which source answered.</summary>
    public static void RemoteConfig(string[] args)
    {
        if (args.Length > 0) FirebaseRemoteConfig.PublishedValuesFile = Path.GetFullPath(args[0]);
        Console.WriteLine("published values: " + (FirebaseRemoteConfig.PublishedValuesFile ?? "(none)"));
        var controller = StartRemoteConfig();
        Console.WriteLine($"> fetch: {FirebaseRemoteConfig.Info.LastFetchStatus}, IsInited: {FirebaseRemoteConfigController.IsInited}");
        foreach (string key in FirebaseRemoteConfig.Keys)
        {
            string source = FirebaseRemoteConfig.GetValue(key, null).Source == ValueSource.RemoteValue ? "fetched" : "saved by an earlier run";
            Console.WriteLine($"> {key} = {FirebaseRemoteConfigController.GetString(key)} ({source})");
        }
    }

    /// <summary>Builds the remote config object, runs its Start and waits for its fetch to complete.</summary>
    public static FirebaseRemoteConfigController StartRemoteConfig()
    {
        FirebaseRemoteConfigController controller = null;
        EngineHost.Build(() => controller = new GameObject("RemoteConfig").AddComponent<FirebaseRemoteConfigController>());
        EngineHost.Step();
        for (int i = 0; i < 500 && EngineHost.GetField(controller, "_fetch") != null; i++) { Thread.Sleep(10); EngineHost.Step(); }
        return controller;
    }

    /// <summary>push &lt;title&gt; &lt;body&gt; [key=value...] [HH:mm...]: delivers a message through Firebase Messaging to
    /// PushController and prints what its event carried; then schedules local pushes at the given times of today
    /// (default 08:00 15:00 23:30), prints their fire times and ids, and cancels them.</summary>
    public static void Push(string[] args)
    {
        string title = args.Length > 0 ? args[0] : "Hello";
        string body = args.Length > 1 ? args[1] : "Come back!";
        var rest = args.Skip(2).ToList();
        var data = rest.Where(a => a.Contains('=')).Select(a => a.Split('=', 2)).ToDictionary(p => p[0], p => p[1]);
        var times = rest.Where(a => !a.Contains('=')).ToList();
        if (times.Count == 0) times = new List<string> { "08:00", "15:00", "23:30" };

        var controller = StartPushController();
        int events = 0;
        OnMessageRecievedDelegate print = messages =>
        {
            events++;
            foreach (RemoteData m in messages)
                Console.WriteLine($"> event: id={m.MessageID} title=\"{m.Title}\" body=\"{m.Message}\" data={{{string.Join(", ", m.recievedData.Select(p => p.Key + "=" + p.Value))}}}");
        };
        PushController.OnRemoteMessageRecievedEvent += print;
        Console.WriteLine("== the server sends a message");
        FirebaseMessaging.Deliver(Message("msg-1", title, body, data));
        Console.WriteLine("== Dispose, then the server sends another");
        StopRemote(controller);
        FirebaseMessaging.Deliver(Message("msg-2", title, body, data));
        Console.WriteLine($"> events: {events}");
        PushController.OnRemoteMessageRecievedEvent -= print;

        Console.WriteLine("== local pushes");
        foreach (string time in times)
        {
            DateTime at = DateTime.Today + TimeSpan.Parse(time, CultureInfo.InvariantCulture);
            controller.CreatePush(title, body, at);
            var n = AndroidNotificationManager.Instance.Scheduled.Last();
            Console.WriteLine($"> asked {at:yyyy-MM-dd HH:mm} -> id {n.Id} fires {n.FireDate:yyyy-MM-dd HH:mm}");
        }
        controller.CancelLocalPushes();
        Console.WriteLine($"> CancelLocalPushes: {AndroidNotificationManager.Instance.Scheduled.Count} left");
    }

    /// <summary>A message as the Firebase server sends it; empty title and body make a data-only message.</summary>
    public static FirebaseMessage Message(string id, string title, string body, Dictionary<string, string> data) => new FirebaseMessage
    {
        MessageId = id,
        From = "/topics/all",
        Notification = title == "" && body == "" ? null : new FirebaseNotification { Title = title, Body = body },
        Data = new Dictionary<string, string>(data),
    };

    /// <summary>Builds PushController and steps a frame: its first poll creates the remote service.</summary>
    public static PushController StartPushController()
    {
        PushController controller = null;
        EngineHost.Build(() => controller = new GameObject("PushController").AddComponent<PushController>());
        EngineHost.Step();
        return controller;
    }

    /// <summary>Disposes the controller's remote service (FirebaseRemoteBehavior), as its comment asks.</summary>
    public static void StopRemote(PushController controller) =>
        (EngineHost.GetField(controller, "remoteBehavior") as IDisposable)?.Dispose();
}
