using System;
using System.Collections.Generic;
using GALMEZA.Services.Push.Data;

namespace GALMEZA.Services.Push
{
    /// <summary>
    /// Receives the remote messages that came in.
    /// </summary>
    public delegate void OnMessageRecievedDelegate(List<RemoteData> messages);

    /// <summary>
    /// A service of remote (server) messages; LoadMessage polls it for new ones.
    /// </summary>
    public interface IRemotePushService
    {
        void LoadMessage();
    }

    /// <summary>
    /// A service of local notifications scheduled on the device.
    /// </summary>
    public interface ILocalPushService
    {
        void CreatePush(string title, string msg, DateTime fireTime);

        void CancelAllNotifications();
    }
}
