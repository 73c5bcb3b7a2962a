/*
 * Singleton that runs the game flow from a cached question table. Start shows screen 0 and lists
 * the distinct themes. A chosen theme filters the records for the questions screen, and a chosen
 * question goes to the panel. SetShowed writes the question back into the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALMEZA.Patterns;

public class QuestionManager : Singleton<QuestionManager>
{
    private static readonly UltimateDataService QuestionsUltimateData = new UltimateDataService("Questions.db");
    /// <summary>
    /// Starts with an empty handler, so raising the event needs no null check.
    /// </summary>
    public static event Action<Themes> OnThemeChange = theme => { };
    public UnityEngine.GameObject QuestionButtonPrefab;

    public void SetShowed(QuestionStruct question)
    {
        QuestionsUltimateData.InsertOrReplaceCache(question);
    }

    public void Start()
    {
        Singleton<GameInterface>.Instance.SetActive(0);
        // Themes come from the stored rows, so only themes that have rows get buttons.
        IEnumerable<QuestionStruct> questions = QuestionsUltimateData.GetCachedTableOrCreate<QuestionStruct>();
        Singleton<CategoryInterface>.Instance.InitThemes(
            Singleton<QuestionManager>.Instance.QuestionButtonPrefab,
            questions.Select(x => x.Theme).Distinct());
    }

    public void InitQuestions(QuestionStruct questionTheme)
    {
        Singleton<QuestionsInterface>.Instance.InitQuestions(questionTheme, QuestionButtonPrefab,
            QuestionsUltimateData.GetRecords<QuestionStruct, QuestionStruct>(x => x.Theme == questionTheme.Theme));
    }

    public void InitQuestion(QuestionStruct question)
    {
        Singleton<QuestionPanel>.Instance.InitQuestion(question);
    }

    public void SetTheme(string theme)
    {
        // Converts the table's theme string to Themes, whose member name GameInterface uses to
        // load the background.
        OnThemeChange(Base.StringToEnum<Themes>(theme));
    }

    public void SetTheme(Themes theme)
    {
        OnThemeChange(theme);
    }

    /// <summary>
    /// Member names double as background sprite names in GameInterface.
    /// </summary>
    public enum Themes : byte
    {
        HarryPotter,
        Warcraft,
        TheLordOfTheRings,
        Skyrim,
        DarkSouls
    }
}
