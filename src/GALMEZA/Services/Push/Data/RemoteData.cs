/*
 * Holds one received remote push: its message id, notification title and body, and data pairs. All
 * are set once in the constructor and are read-only from outside.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GALMEZA.Services.Push.Data
{
    public sealed class RemoteData
    {
        public RemoteData(string messageID, string title, string msg, Dictionary<string, string> recievedData)
        {
            this.recievedData = recievedData;
            this.Title = title;
            this.Message = msg;
            this.MessageID = messageID;
        }

        public Dictionary<string, string> recievedData { get; private set; }

        public string Title { get; private set; }

        public string Message { get; private set; }

        public string MessageID { get; private set; }
    }
}
