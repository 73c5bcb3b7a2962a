/*
 * Plays the quiz over Questions.db by pressing UI buttons as a player would. SeedQuestions fills
 * an empty database, BuildQuizScene wires QuestionManager, GameInterface and three screens, and
 * one engine step runs before the theme buttons are read. Pressing a theme shows its question
 * list, pressing a question opens the panel, and Start runs the Timer until its AudioSource stops,
 * printing every change of the timer text. Buttons are found among active children by their label
 * text, and the current screen is the first active entry of Screens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Jobs
{
    /// <summary>quiz [theme] [question]: the quiz scene over Questions.db; presses the theme's button and
    /// the question's (its place in the list, from 1), runs the timer, shows the answer.</summary>
    public static void Quiz(string[] args)
    {
        string theme = args.Length > 0 ? args[0] : "HarryPotter";
        // The question number counts from 1; int.Parse throws on text that is not a number.
        int number = args.Length > 1 ? int.Parse(args[1]) : 1;
        SeedQuestions();
        var quiz = BuildQuizScene(timerSeconds: 5);
        EngineHost.Step();
        Console.WriteLine("themes: " + string.Join(", ", QuizButtons(quiz.Themes).Select(b => QuizLabel(b))));
        // Spaces are stripped from the label before comparing, so a label "Harry Potter" matches
        // the argument HarryPotter; no match gives null.
        var themeButton = QuizButtons(quiz.Themes).FirstOrDefault(b => QuizLabel(b).Replace(" ", "") == theme);
        if (themeButton == null)
        {
            Console.WriteLine("no theme button " + theme);
            return;
        }
        QuizPress(themeButton);
        Console.WriteLine($"screen: {QuizScreen(quiz)}, background: {(quiz.Game.background.sprite ? quiz.Game.background.sprite.name : "none")}");
        var questions = QuizButtons(quiz.Questions);
        for (int i = 0; i < questions.Count; i++)
            Console.WriteLine($"  {i + 1}. cost {QuizLabel(questions[i])} {(questions[i].interactable ? "open" : "answered")}");
        // A number below 1 or above the button count ends the run after the list is printed.
        if (number < 1 || number > questions.Count)
            return;
        // Converts to a zero-based index: question 2 presses questions[1].
        QuizPress(questions[number - 1]);
        Console.WriteLine($"screen: {QuizScreen(quiz)}, question: {quiz.QuestionText.text}");
        QuizPress(quiz.StartButton);
        string shown = null;
        EngineHost.RunUntil(() =>
        {
            // The assignment inside the interpolation records the printed text, so only changes
            // are printed.
            if (quiz.TimerText.text != shown)
                Console.WriteLine($"timer {shown = quiz.TimerText.text} fill {quiz.TimerFill.fillAmount:F2} sound {(quiz.Sound.isPlaying ? "on" : "off")}");
            // Returning true ends the wait once the timer's sound has stopped playing.
            return !quiz.Sound.isPlaying;
        }, 1000, 0.1f);
        Console.WriteLine($"timer ended at {quiz.TimerText.text}, sound {(quiz.Sound.isPlaying ? "on" : "off")}");
        QuizPress(quiz.AnswerButton);
        // The answer is read back from the same Text that showed the question.
        Console.WriteLine("answer: " + quiz.QuestionText.text);
    }

    /// <summary>
    /// Holds the references the job reads back after pressing buttons.
    /// </summary>
    public class QuizScene
    {
        public GameInterface Game;
        public Transform Themes, Questions;
        public Text QuestionText, TimerText;
        public Image TimerFill;
        public AudioSource Sound;
        public Button StartButton, AnswerButton;
    }

    /// <summary>The questions a shipped Questions.db holds (written when it has none).</summary>
    public static void SeedQuestions()
    {
        // The connection is closed at the end so the scene's own data service can open the same
        // file.
        var data = new UltimateDataService("Questions.db");
        // Rows are written only when the table is empty, so an existing database keeps its
        // questions.
        if (!data.GetCachedTableOrCreate<QuestionStruct>().Any())
        {
            var rows = new[]
            {
                ("HarryPotter", 100, "What is the name of Harry's owl?", "Hedwig"),
                ("HarryPotter", 200, "Which house does the Sorting Hat choose for Harry?", "Gryffindor"),
                ("Skyrim", 100, "Which city is the capital of Skyrim?", "Solitude"),
                ("TheLordOfTheRings", 300, "Who carries the Ring to Mount Doom?", "Frodo"),
                ("Witcher", 100, "What is Geralt's horse called?", "Roach"),
            };
            // Ids run from 1 in row order.
            for (int i = 0; i < rows.Length; i++)
                data.InsertOrReplaceCache(new QuestionStruct
                {
                    Id = i + 1, Theme = rows[i].Item1, Cost = rows[i].Item2, Question = rows[i].Item3, Answer = rows[i].Item4
                });
        }
        data.CloseConnection();
    }

    /// <summary>The quiz scene: QuestionManager with its button prefab, GameInterface and its three screens
    /// (themes, questions, the question panel with its timer and buttons).</summary>
    public static QuizScene BuildQuizScene(float timerSeconds)
    {
        // A new run opens Questions.db anew: QuestionManager's data service is static, as in the game's process.
        ((UltimateDataService)typeof(QuestionManager).GetField("QuestionsUltimateData", BindingFlags.NonPublic | BindingFlags.Static)
            .GetValue(null)).CloseConnection();
        // Registers one background sprite per Themes name under "Backgrounds/", named after the
        // theme.
        foreach (var theme in Enum.GetNames(typeof(QuestionManager.Themes)))
            EngineHost.RegisterResource("Backgrounds/" + theme, new Sprite { name = theme });
        var prefab = EngineHost.BuildAsset(() =>
        {
            var go = new GameObject("QuestionButton");
            var button = go.AddComponent<Button>();
            // _button and _text are private, so they are set through EngineHost.SetField.
            EngineHost.SetField(go.AddComponent<QuestionButton>(), "_button", button);
            // This Label child is the Text that QuizLabel later finds.
            EngineHost.SetField(go.GetComponent<QuestionButton>(), "_text", QuizChild<Text>(go, "Label"));
            return go;
        });
        var quiz = new QuizScene();
        EngineHost.Build(() =>
        {
            new GameObject("QuestionManager").AddComponent<QuestionManager>().QuestionButtonPrefab = prefab;
            quiz.Game = new GameObject("GameInterface").AddComponent<GameInterface>();
            quiz.Game.background = QuizChild<Image>(quiz.Game.gameObject, "Background");
            var themes = QuizChild<CategoryInterface>(quiz.Game.gameObject, "Themes");
            // The list root is the interface's own transform, so the buttons placed there are
            // exactly what QuizButtons enumerates.
            quiz.Themes = themes.ThemesRoot = themes.transform;
            var questions = QuizChild<QuestionsInterface>(quiz.Game.gameObject, "Questions");
            quiz.Questions = questions.QuestionsRoot = questions.transform;
            var panel = QuizChild<QuestionPanel>(quiz.Game.gameObject, "Question");
            quiz.QuestionText = panel.questionText = QuizChild<Text>(panel.gameObject, "Text");
            var timer = panel.gameObject.AddComponent<Timer>();
            timer.TotalTime = timerSeconds;
            // Each chained assignment wires the Timer and also keeps the same object in quiz for
            // printing.
            EngineHost.SetField(timer, "_fillImage", quiz.TimerFill = QuizChild<Image>(panel.gameObject, "Fill"));
            EngineHost.SetField(timer, "_timerText", quiz.TimerText = QuizChild<Text>(panel.gameObject, "Time"));
            EngineHost.SetField(timer, "_source", quiz.Sound = panel.gameObject.AddComponent<AudioSource>());
            EngineHost.SetField(timer, "_clip", new AudioClip { name = "Tick" });
            quiz.StartButton = QuizChild<Button>(panel.gameObject, "Start");
            // The Start button only calls StartTimer; the timer then runs on engine steps.
            quiz.StartButton.onClick.AddListener(timer.StartTimer);
            quiz.AnswerButton = QuizChild<Button>(panel.gameObject, "Answer");
            quiz.AnswerButton.onClick.AddListener(panel.ShowAnswer);
            // QuizScreen takes the first active entry in this order.
            quiz.Game.Screens = new[] { themes.gameObject, questions.gameObject, panel.gameObject };
        });
        return quiz;
    }

    /// <summary>The buttons shown under a list's root, in order.</summary>
    public static List<Button> QuizButtons(Transform root) =>
        root.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<Button>()).ToList();

    /// <summary>
    /// GetComponentInChildren returns the first Text, which is the Label child made for the prefab.
    /// </summary>
    public static string QuizLabel(Button button) => button.GetComponentInChildren<Text>().text;

    /// <summary>
    /// First throws when no screen is active.
    /// </summary>
    static string QuizScreen(QuizScene quiz) => quiz.Game.Screens.First(s => s.activeSelf).name;

    /// <summary>
    /// Creates a named child under parent and returns the new component of type T.
    /// </summary>
    static T QuizChild<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    /// <summary>The player's tap; an exception in its handlers is logged, as the engine logs it.</summary>
    static void QuizPress(Button button)
    {
        // A handler exception is logged and the run goes on to the next step.
        try { button.Press(); }
        catch (Exception e) { Debug.LogException(e); }
    }
}
