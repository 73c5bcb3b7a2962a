/*
 * Category screen singleton that rebuilds its theme buttons from pooled instances.
 */
using System.Collections.Generic;
using GALMEZA.Patterns;
using GALMEZA.Portable.Pool;
using UnityEngine;

public class CategoryInterface : Singleton<CategoryInterface>
{
    public Transform ThemesRoot;

    public void InitThemes(GameObject questionButtonPrefab, IEnumerable<string> _questions)
    {
        // Clears earlier buttons under ThemesRoot, then spawns one button per theme string in
        // enumeration order.
        SmartPool.Instance.DespawnAll(ThemesRoot);
        foreach (string theme in _questions)
        {
            SmartPool.Instance.Spawn(questionButtonPrefab, ThemesRoot, Vector3.one)
                .GetComponent<QuestionButton>().Init(theme);
        }
    }
}
