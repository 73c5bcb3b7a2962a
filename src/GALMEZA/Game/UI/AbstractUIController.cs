/*
 * Base for UI controllers whose state toggle shows or hides their GameObject by default.
 */
using UnityEngine;

namespace GALMEZA.Game.UI
{
    public abstract class AbstractUIController : MonoBehaviour
    {
        public virtual void SetState(bool isActive)
        {
            gameObject.SetActive(isActive);
        }
    }
}
