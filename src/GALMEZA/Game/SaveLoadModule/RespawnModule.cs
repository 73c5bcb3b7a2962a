/*
 * Makes a placed object remember that it was removed and stay away until its respawn time passes.
 * Save stores the time RespawnTime seconds ahead under Scene plus HandlerId, for example "Forest"
 * and 1234 give "Forest1234"; Load reads it back, despawns the object through SmartPool while that
 * time lies ahead, and deletes the key once it has passed so the object stays in the scene.
 */
using UnityEngine;
using GALMEZA.Portable.Singletons;
using GALMEZA.Portable.Pool;
using System;
using System.Globalization;
using GALMEZA.Game.Environment;

namespace GALMEZA.Game.SaveLoadModule
{
    public class RespawnModule : InstanceSave, IRespawnable
    {
        public bool _respawn;

        [SerializeField]
        private float _respawnTime;

        public bool Respawn
        {
            get { return _respawn; }
            set { _respawn = value; }
        }

        public float RespawnTime
        {
            get { return _respawnTime; }
            set { _respawnTime = value; }
        }

        [ContextMenu("Initialize In Editor")]
        public void InitializeRespawn(float respawnTime = -1)
        {
            InitializeHandler();

            if (respawnTime != -1)
                RespawnTime = respawnTime;

            Respawn = RespawnTime > 0;
        }

        public void Save(int saveId)
        {
            // Reads _handlerId directly rather than HandlerId, so no id is assigned here; the
            // module has to be initialized beforehand.
            if (_handlerId == 0)
            {
                Debug.LogWarning("[RespawnModule] Save Not Initialized " + this.gameObject.name);
                return;
            }
            // Stores the moment it may respawn, RespawnTime seconds from now, as round-trip text
            // that reads back the same under any culture.
            string value = TimeManager.CurrentDateTime.AddSeconds(RespawnTime).ToString("o", CultureInfo.InvariantCulture);
            Debug.Log("[RespawnModule] -> Save " + this.gameObject.name + _handlerId);
            Debug.Log("[RespawnModule] -> Save " + _handlerId);
            Debug.Log("[RespawnModule] -> Respawn Time " + value);
            SaveController.WriteKey<string>(Scene + _handlerId, value, saveId);
        }

        public void Load(int saveId)
        {
            if (_handlerId == 0 || string.IsNullOrEmpty(Scene))
                return;

            string strRespawnTime = SaveController.GetKey<string>(Scene + _handlerId, saveId);
            if (string.IsNullOrEmpty(strRespawnTime))
                return;

            // With respawning off, a saved key means the object was removed for good, so it is
            // despawned without comparing times.
            if (!Respawn)
            {
                AutoSingletonMonoBehaviour<SmartPool>.Instance.Despawn(this.gameObject);
                return;
            }

            DateTime respawnTime;
            // A time saved before the round-trip form is read in the device's culture, as it was written.
            if (!DateTime.TryParseExact(strRespawnTime, "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out respawnTime))
                respawnTime = DateTime.Parse(strRespawnTime);
            // Still at or before the stored time: the object stays despawned and the key is kept
            // for the next load.
            if (DateTime.Compare(TimeManager.CurrentDateTime, respawnTime) <= 0)
            {
                if (AutoSingletonMonoBehaviour<SmartPool>.HasInstance)
                {
                    AutoSingletonMonoBehaviour<SmartPool>.Instance.Despawn(this.gameObject);
                }
            }
            else
            {
                Debug.Log("[RespawnModule] -> Respawned: " + Scene + _handlerId + saveId);
                SaveController.DeleteKey(Scene + _handlerId, saveId);
            }
        }
    }
}
