/*
 * Receives Firebase Cloud Messaging pushes and hands each one to a callback inside a RemoteData
 * list. The constructor checks that Firebase's dependencies are available, fixing them
 * asynchronously if needed. Only after that does it attach handlers to the static MessageReceived
 * and TokenReceived events; Dispose detaches them. Each received message is checked for null and
 * for errors, logged field by field, and then copied into RemoteData.
 */
using System;
using System.Collections.Generic;
using Firebase;
using Firebase.Messaging;
using GALMEZA.Services.Push.Data;
using UnityEngine;


namespace GALMEZA.Services.Push.Behaviors
{
    public sealed class FirebaseRemoteBehavior : IRemotePushService, IDisposable
    {
        const string DEBUG_TITLE = "REMOTE_MSG_RECIEVED::";
        OnMessageRecievedDelegate _recievedCallback;

        /// <summary>
        /// Overwritten by the constructor's dependency check before anything reads it.
        /// </summary>
        private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

        public FirebaseRemoteBehavior(OnMessageRecievedDelegate recievedCallback)
        {
            dependencyStatus = FirebaseApp.CheckDependencies();
            if (dependencyStatus != DependencyStatus.Available)
            {
                // If the fix does not make the dependencies available, the handlers are never
                // attached and no message reaches the callback; the error is only logged.
                FirebaseApp.FixDependenciesAsync().ContinueWith(task =>
                {
                    dependencyStatus = FirebaseApp.CheckDependencies();
                    if (dependencyStatus == DependencyStatus.Available)
                    {
                        Initialize(recievedCallback);
                    }
                    else
                    {
                        Debug.LogError(
                          "Could not resolve all Firebase dependencies: " + dependencyStatus);
                    }
                });
            }
            else
            {
                Initialize(recievedCallback);
            }
        }

        /// <summary>
        /// Both handlers are static event subscriptions, so this instance stays referenced by
        /// FirebaseMessaging until Dispose detaches them.
        /// </summary>
        void Initialize(OnMessageRecievedDelegate recievedCallback)
        {
            FirebaseMessaging.MessageReceived += OnMessageRecieved;
            FirebaseMessaging.TokenReceived += OnTokenRecieved;
            _recievedCallback = recievedCallback;
        }


        void OnTokenRecieved(object sender, TokenReceivedEventArgs e)
        {
            Debug.Log("Token recieved:" + e.Token);
        }

        public void OnMessageRecieved(object sender, MessageReceivedEventArgs e)
        {
            // Null args, a null message, or a message carrying an error all end handling early, so
            // the callback only sees messages without errors.
            if (e == null)
            {
                Debug.Log("remote message event args is null");
                return;
            }

            if (e.Message == null)
            {
                Debug.Log("remote message is null");
                return;
            }

            if (!string.IsNullOrEmpty(e.Message.Error))
            {
                Debug.LogFormat("{0}{1}:{2}", DEBUG_TITLE, e.Message.Error, e.Message.ErrorDescription);
                return;
            }
            

            // debuger
            DebugMsg(e);

            // Starts empty so that RemoteData always gets a dictionary; when data is present it is
            // copied, giving the callback its own entries.
            Dictionary<string, string> _data = new Dictionary<string, string>();

            // Get: Data
            if (e.Message != null && e.Message.Data != null)
            {
                _data = new Dictionary<string, string>(e.Message.Data);
            }

            // Get: Notification
            string title = string.Empty;
            string body = string.Empty;
            // Without a notification payload, the title and body stay empty strings rather than
            // null.
            if (e.Message.Notification != null)
            {
                title = e.Message.Notification.Title;
                body = e.Message.Notification.Body;
            }

            RemoteData _message = new RemoteData(e.Message.MessageId, title, body, _data);
            // Each message is delivered on its own, as a list of one.
            _recievedCallback(new List<RemoteData> { _message });
        }

        /// <summary>
        /// Detaches the same two handlers that Initialize attached.
        /// </summary>
        public void Dispose()
        {
            FirebaseMessaging.MessageReceived -= OnMessageRecieved;
            FirebaseMessaging.TokenReceived -= OnTokenRecieved;
        }


        /// <summary>
        /// Writes each message field to the log, then the notification title and body when they are
        /// non-empty, each data pair, and the raw data.
        /// </summary>
        private void DebugMsg(MessageReceivedEventArgs e)
        {
            Debug.LogFormat("{0}CollapseKey:{1}", DEBUG_TITLE, e.Message.CollapseKey);
            Debug.LogFormat("{0}Error:{1}", DEBUG_TITLE, e.Message.Error);
            Debug.LogFormat("{0}ErrorDescription:{1}", DEBUG_TITLE, e.Message.ErrorDescription);
            Debug.LogFormat("{0}FROM:{1}", DEBUG_TITLE, e.Message.From);
            Debug.LogFormat("{0}MSG_ID:{1}", DEBUG_TITLE, e.Message.MessageId);
            Debug.LogFormat("{0}MSG_TYPE:{1}", DEBUG_TITLE, e.Message.MessageType);
            Debug.LogFormat("{0}Notification:{1}", DEBUG_TITLE, e.Message.Notification);
            Debug.LogFormat("{0}Priority:{1}", DEBUG_TITLE, e.Message.Priority);
            Debug.LogFormat("{0}Time_to_Live:{1}", DEBUG_TITLE, e.Message.TimeToLive);
            Debug.LogFormat("{0}To:{1}", DEBUG_TITLE, e.Message.To);

            if (e.Message.Notification != null)
            {
                if (!string.IsNullOrEmpty(e.Message.Notification.Title))
                {
                    Debug.LogFormat("{0}Title:{1}", DEBUG_TITLE, e.Message.Notification.Title);
                }
                if (!string.IsNullOrEmpty(e.Message.Notification.Body))
                {
                    Debug.LogFormat("{0}Body:{1}", DEBUG_TITLE, e.Message.Notification.Body);
                }
            }
            else
            {
                Debug.Log("e.message.notification is null");
            }

            foreach (KeyValuePair<string, string> _keyValuePair in e.Message.Data)
            {
                Debug.LogFormat("KEY:{0},VALUE:{1}", _keyValuePair.Key, _keyValuePair.Value);
            }

            Debug.LogFormat("{0}raw notification data:{1}", DEBUG_TITLE, e.Message.RawData);
        }

        /// <summary>
        /// PushController polls this every five seconds; nothing happens here, since messages
        /// arrive through the MessageReceived handler.
        /// </summary>
        public void LoadMessage()
        {
        }
    }
}
