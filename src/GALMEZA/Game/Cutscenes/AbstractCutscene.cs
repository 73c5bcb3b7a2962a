/*
 * Base for cutscene components. Subclasses implement running (with or without data), pausing,
 * resuming and stopping, and raise OnComplete through Complete, which does nothing when no handler
 * is attached.
 */
using System;
using UnityEngine;

namespace GALMEZA.Game.Cutscenes {
    public abstract class AbstractCutscene : MonoBehaviour {
        public event Action OnStart;
        public event Action OnComplete;
        public event Action OnPaused;
        public event Action OnResumed;

        public abstract void Run();

        public abstract void Run(object data);

        public abstract void Pause();

        public abstract void Resume();

        public abstract void Stop(bool callComplete);

        protected virtual void Complete() {
            if (OnComplete != null) {
                OnComplete();
            }
        }
    }
}
