/*
 * Helpers for Unity vectors and jagged 3D arrays: picking the point, hit or component nearest to a
 * position, and bounds-checked reads, writes and searches in a T[][][] grid. Distance picks
 * compare squared lengths, so no square root is taken, and a strict less-than keeps the first of
 * equal candidates. The grid methods index as mas[x][z][y], with the vertical y axis last. Each
 * grid accessor routes through CheckOutOfRange before touching the array, and GetElements builds
 * on GetElement to gather a box of cells.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GALMEZA.Portable
{
    /// <summary>
    /// Расширения для работы с коллекциями
    /// </summary>
    public static class Extensions
    {
        #region Distance Computation
        /// <summary>
        /// Возвращает вершину из списка dots, самую близку к destination
        /// </summary>
        public static Vector3 Closest(this Vector3 destination, params Vector3[] dots)
        {
            // Starts at infinity so the first finite distance wins; with an empty dots no index is
            // set, and the method logs an error and returns Vector3.zero.
            var min = Mathf.Infinity;
            float currentDist = float.PositiveInfinity;
            int closestIndex = -1;
            for (int index = 0; index < dots.Length; ++index)
            {
                currentDist = (destination - dots[index]).sqrMagnitude;
                if (currentDist < min)
                {
                    min = currentDist;
                    closestIndex = index;
                }
            }
            if (closestIndex < 0)
            {
                Debug.LogError("num < 0 num < 0 num < 0");
                return Vector3.zero;
            }
            else
            {
                return dots[closestIndex];
            }
        }

        /// <summary>
        /// Возвращает ближайший объект из коллекции source
        /// </summary>
        public static T Closest<T>(this Vector3 destination, List<T> source) where T : MonoBehaviour
        {
            // An empty list returns null at once; otherwise the index stays -1 only if no distance
            // falls below infinity.
            if (source.Count == 0)
            {
                return null;
            }

            var min = Mathf.Infinity;
            float currentDist = Mathf.Infinity;
            int closestIndex = -1;
            for (int index = 0; index < source.Count; ++index)
            {
                currentDist = (destination - source[index].transform.position).sqrMagnitude;
                if (currentDist < min)
                {
                    min = currentDist;
                    closestIndex = index;
                }
            }
            if (closestIndex < 0)
            {
                return null;
            }

            return source[closestIndex];
        }
        /// <summary>
        /// Возвращает ближайший объект из коллекции source
        /// </summary>
        public static T Closest<T>(this Vector3 destination, params T[] source) where T : MonoBehaviour
        {
            // Same search over a params array, but here an empty array falls through to the
            // closestIndex check and returns null.
            int closestIndex = -1;
            float min = Mathf.Infinity;
            float currentDist = Mathf.Infinity;
            for (int index = 0; index < source.Length; ++index)
            {
                currentDist = (destination - source[index].transform.position).sqrMagnitude;
                if (currentDist < min)
                {
                    min = currentDist;
                    closestIndex = index;
                }
            }
            if (closestIndex < 0)
            {
                return null;
            }
            else
            {
                return source[closestIndex];
            }
        }
        #endregion
        /// <summary>
        /// Возвращает вершину из списка dots, самую близку к target
        /// </summary>
        public static Vector3 Nearest(this Vector3[] dots, Vector3 target)
        {
            float dist = Mathf.Infinity;
            float currentDist = Mathf.Infinity;
            int index = -1;
            for (int i = 0; i < dots.Length; i++)
            {
                currentDist = (target - dots[i]).sqrMagnitude;
                if (currentDist < dist)
                {
                    dist = currentDist;
                    index = i;
                }
            }
            // An empty dots array yields Vector3.zero, which callers cannot tell apart from a real
            // point at the origin.
            return index >= 0 ? dots[index] : Vector3.zero;
        }

        /// <summary>
        /// Возвращает попадание из списка hits, самое близкое к target
        /// </summary>
        public static RaycastHit Nearest(this RaycastHit[] hits, Vector3 target)
        {
            float dist = Mathf.Infinity;
            float currentDist = Mathf.Infinity;
            int index = -1;

            for (int i = 0; i < hits.Length; i++)
            {
                currentDist = (target - hits[i].point).sqrMagnitude;
                if (currentDist < dist)
                {
                    dist = currentDist;
                    index = i;
                }
            }

            // With no hits a default RaycastHit is returned, whose point is the origin.
            return index >= 0 ? hits[index] : new RaycastHit();
        }

        #region PathFinding

        /// <summary>
        /// Serializable so Unity can show and save key/value pairs in the inspector.
        /// </summary>
        [System.Serializable]
        public class Pair<T1, T2>
        {
            public T1 key;
            public T2 value;
        }

        /// <summary>
        /// GameObject сопоставленный с вектором
        /// </summary>
        [System.Serializable]
        public class GameObjectVector3Pair
        {
            /// <summary>
            /// Pairs a scene object with a position so both serialize together.
            /// </summary>
            public GameObject first;
            public Vector3 second;
        }
        #endregion

        #region Matrix
        /// <summary>
        /// Проверка на пересечение границ массива
        /// </summary>
        public static bool CheckOutOfRange<T>(this T[][][] mas, Vector3 position)
        {
            // Inner lengths are taken from mas[0] and mas[0][0]. Fractions count: with mas.Length
            // 3, x = 2.5 is out of range because 2 < 2.5.
            if (position.x < 0 || position.z < 0 || position.y < 0)
                return true;
            if (mas.Length - 1 < position.x)
                return true;
            if (mas[0].Length - 1 < position.z)
                return true;
            if (mas[0][0].Length - 1 < position.y)
                return true;
            return false;
        }

        /// <summary>
        /// Проверка на пересечение границ массива
        /// </summary>
        public static bool CheckOutOfRange<T>(this T[][][] mas, int x, int y, int z)
        {
            // Arguments come as x, y, z here, while GetElement and SetElement take x, z, y and
            // reorder them on the call.
            if (x < 0 || z < 0 || y < 0)
                return true;
            if (mas.Length - 1 < x)
                return true;
            if (mas[0].Length - 1 < z)
                return true;
            if (mas[0][0].Length - 1 < y)
                return true;
            return false;
        }

        public static List<Vector3> FindIndexes<T>(this T[][][] matrix, T item) where T : MonoBehaviour
        {
            List<Vector3> res = new List<Vector3>();
            for (int i = 0; i < matrix.Length; i++)
            {
                for (int j = 0; j < matrix[i].Length; j++)
                {
                    for (int k = 0; k < matrix[i][j].Length; k++)
                    {
                        if (matrix[i][j][k] == item)
                        {
                            // The Vector3 stores indices as (i, k, j), putting the last array
                            // index in y to match the mas[x][z][y] layout.
                            res.Add(new Vector3(i, k, j));
                        }
                    }
                }
            }
            return res;
        }

        public static Vector3 FindIndex<T>(this T[][][] matrix, T item) where T : MonoBehaviour
        {
            for (int i = 0; i < matrix.Length; i++)
            {
                for (int j = 0; j < matrix[i].Length; j++)
                {
                    for (int k = 0; k < matrix[i][j].Length; k++)
                    {
                        if (matrix[i][j][k] == item)
                        {
                            // Returns the first match in x, then z, then y order.
                            return new Vector3(i, k, j);
                        }
                    }
                }
            }
            // No match yields (0,0,0), the same as a match in the first cell.
            return new Vector3();
        }

        /// <summary>
        /// Определение значения из массива по координатам
        /// </summary>
        public static T GetElement<T>(this T[][][] mas, int x, int z, int y)
        {
            // Out-of-range coordinates, including negative ones, give default(T) instead of
            // throwing.
            if (mas.CheckOutOfRange<T>(x, y, z))
                return default(T);
            return mas[x][z][y];
        }

        /// <summary>
        /// Определение значения из массива по координатам
        /// </summary>
        public static T[] GetElements<T>(this T[][][] mas, Vector3 position, Vector3 size) where T : MonoBehaviour
        {
            List<T> res = new List<T>();
            // Walks the inclusive box from position - size to position + size on each axis.
            // Position (5,0,5) with size (1,0,1) visits x 4..6, z 4..6 and y 0, which is nine
            // cells. The (int) casts truncate toward zero.
            for (int x = (int)(position.x - size.x); x < (int)(position.x + size.x) + 1; x++)
            {
                for (int z = (int)(position.z - size.z); z < (int)(position.z + size.z) + 1; z++)
                {
                    for (int y = (int)(position.y - size.y); y < (int)(position.y + size.y) + 1; y++)
                    {
                        // The MonoBehaviour test is false for out-of-range cells, which come back
                        // null, and for empty or destroyed ones, so only live components are
                        // added.
                        if (mas.GetElement<T>(x, z, y))
                        {
                            res.Add(mas.GetElement<T>(x, z, y));
                        }
                    }
                }
            }
            return res.ToArray();
        }

        /// <summary>
        /// Получение элемента из массива по индексу
        /// </summary>
        public static T GetElement<T>(this T[][][] mas, Vector3 vector)
        {
            // Truncates each component and passes them as x, z, y to match the array layout.
            return mas.GetElement<T>((int)vector.x, (int)vector.z, (int)vector.y);
        }

        public static bool SetElement<T>(this T[][][] mas, T element, Vector3 vector)
        {
            return mas.SetElement<T>(element, (int)vector.x, (int)vector.z, (int)vector.y);
        }
        public static bool SetElement<T>(this T[][][] mas, T element, int x, int z, int y)
        {
            // Writes nothing and returns false outside the grid, so callers learn whether the set
            // took effect.
            if (mas.CheckOutOfRange<T>(x, y, z))
                return false;
            mas[x][z][y] = element;
            return true;
        }

        public static bool CheckElements<T>(this T[][][] mas)
        {
            return false;
        }
        #endregion

    }
}
