/*
 * Singleton entry point for push notifications. Local pushes go to an Android service created on
 * awake, and remote messages from Firebase are forwarded to the static
 * OnRemoteMessageRecievedEvent.
 */
using GALMEZA.Services.Push.Behaviors;
using GALMEZA.Portable.Singletons;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace GALMEZA.Services.Push
{
    public class PushController : SingletonMonoBehaviour<PushController>
    {
        private IRemotePushService remoteBehavior;

        /// <summary>
        /// Created lazily on first use. The first UpdateRemoteMessages tick, scheduled with no
        /// delay, creates it, which also registers OnRemoteMsgRecieved as the Firebase callback.
        /// </summary>
        private IRemotePushService _remoteBehavior
        {
            get
            {
                if (remoteBehavior == null)
                {
                    remoteBehavior = new FirebaseRemoteBehavior(OnRemoteMsgRecieved);
                    return remoteBehavior;
                }
                else
                {
                    return remoteBehavior;
                }
            }
        }

        private ILocalPushService _localBehavior;

        protected override void OnAwake()
        {
            base.OnAwake();
            _localBehavior = new AndroidPushService();
            // Calls UpdateRemoteMessages by name every five seconds, starting right away.
            InvokeRepeating("UpdateRemoteMessages", 0, 5f);
        }

        public void CreatePush(string title, string msg, DateTime fireTime)
        {
            _localBehavior.CreatePush(title, msg, fireTime);
        }

        public void CancelLocalPushes()
        {
            _localBehavior.CancelAllNotifications();
        }

        void UpdateRemoteMessages()
        {
            _remoteBehavior.LoadMessage();
        }

        void OnRemoteMsgRecieved(List<GALMEZA.Services.Push.Data.RemoteData> data)
        {
            Debug.Log("invoke callback in push controller");
            // The event is null when nothing has subscribed, and messages that arrive then are
            // dropped.
            if (OnRemoteMessageRecievedEvent != null)
            {
                OnRemoteMessageRecievedEvent.Invoke(data);
            }
        }

        public static event OnMessageRecievedDelegate OnRemoteMessageRecievedEvent;
    }
}
