using System;
using GALMEZA.Portable.Singletons;
using GALMEZA.Portable.UI;

namespace GALMEZA.Game.UI
{
    /// <summary>
    /// The game's UI panels by name: SetActiveController shows the named one and hides the others.
    /// </summary>
    public class GameUIManager : SingletonMonoBehaviour<GameUIManager>
    {
        [Serializable]
        public class NamedController
        {
            public ControllerNames Name;
            public UIController Controller;
        }

        public NamedController[] Controllers;

        public void SetActiveController(ControllerNames controllerName)
        {
            foreach (var pair in Controllers)
                pair.Controller.SetActive(pair.Name == controllerName);
        }
    }
}
