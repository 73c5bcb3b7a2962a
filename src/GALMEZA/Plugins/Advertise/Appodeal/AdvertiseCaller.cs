/*
 * Component configured in the Inspector that requests ads of the chosen types. If rewarded video
 * is among them, it first queues the reward action picked by _reward on
 * RewardedAdListener.OnRewardSuccess.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace GALMEZA.Plugins.Advertise.Appodeal {
    public class AdvertiseCaller : MonoBehaviour {
        [SerializeField] private AdvertiseTypes[] _avalible;
        [SerializeField] private RewardTypes _reward;

        /// <summary>
        /// Indexed by the int value of _reward, so this list's order must match RewardTypes. An
        /// index past the end throws in Call.
        /// </summary>
        public List<Action> RewardsList = new List<Action> {
            () => {
                Debug.Log("Null Reward");
            },

            () => {
                Debug.Log("Add Soft");
                Wallet.AddCurrency("SOFT", 100);
            },

            () => {
                Debug.Log("Pet delegate not exist");
            },
        };

        private int _adTypes;
        
        public int AdTypes {
            get {
                // Rebuilt on every read by OR-ing the selected flags. For example, selected types
                // with values 1 and 4 give 5.
                _adTypes = 0;

                for (int i = 0; i < _avalible.Length; i++) {
                    _adTypes |= (int)_avalible[i];
                }

                return _adTypes;
            }
        }

        public void Call() {
            if (_avalible.Contains(AdvertiseTypes.REWARDED_VIDEO)) {
                // Subscribes on every call, so two calls before a video finishes queue the reward
                // twice, and both copies run when it finishes.
                RewardedAdListener.OnRewardSuccess += RewardsList[(int)_reward];
            }

            // With the default JustCache behaviour, the ad shows only if already loaded; otherwise
            // it is just cached.
            AdvertiseManager.Instance.RequestAds(AdTypes);
        }
    }
}
