// Stand-in for the UI Extensions' RadialLayout: at each layout pass it places the active children of
// its object evenly on a circle, the first at the top, clockwise.
namespace UnityEngine.UI.Extensions
{
    public class RadialLayout : MonoBehaviour
    {
        public float fDistance = 100;

        void LateUpdate()
        {
            var children = new System.Collections.Generic.List<Transform>();
            foreach (Transform child in transform)
                if (child.gameObject.activeSelf)
                    children.Add(child);
            for (int i = 0; i < children.Count; i++)
            {
                float angle = 2 * Mathf.PI * i / children.Count;
                children[i].localPosition = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle)) * fDistance;
            }
        }
    }
}
