// Stand-in for UnityEngine.QualitySettings: keeps the quality level the game sets (nothing is rendered).
namespace UnityEngine
{
    public static class QualitySettings
    {
        static int _level;

        public static int GetQualityLevel() => _level;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => _level = index;
    }
}
