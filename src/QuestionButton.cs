/*
 * Reusable button that acts as either a theme button or a question-cost button, depending on which
 * Init ran last. A click switches GameInterface to screen 1 or 2 and passes the stored question to
 * QuestionManager, which loads that theme's questions or opens the question panel.
 */
using System.Text.RegularExpressions;
using GALMEZA.Patterns;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class QuestionButton : MonoBehaviour
{
    private QuestionStruct _activeQuestion;

    [SerializeField]
    private Text _text;

    [SerializeField]
    private Button _button;

    public void Init(string theme)
    {
        _activeQuestion = new QuestionStruct {Theme = theme};
        // Splits camelCase into words, e.g. TheLordOfTheRings becomes The Lord Of The Rings.
        _text.text = Regex.Replace(_activeQuestion.Theme, "([a-z])([A-Z])", "$1 $2");
        // Removes listeners left by an earlier Init, because pooled buttons are reused.
        _button.onClick.RemoveAllListeners();
        _button.onClick.AddListener(SetThisTheme);
    }

    public void InitQuestion(QuestionStruct question)
    {
        _activeQuestion = question;
        _text.text = question.Cost.ToString();
        // Questions that have already been shown stay listed but cannot be clicked.
        _button.interactable = !question.IsShowed;
        _button.onClick.RemoveAllListeners();
        _button.onClick.AddListener(OpenQuestion);
    }

    public void SetThisTheme()
    {
        Singleton<GameInterface>.Instance.SetActive(1);
        Singleton<QuestionManager>.Instance.SetTheme(_activeQuestion.Theme);
        Singleton<QuestionManager>.Instance.InitQuestions(_activeQuestion);
    }

    public void OpenQuestion()
    {
        Singleton<GameInterface>.Instance.SetActive(2);
        Singleton<QuestionManager>.Instance.InitQuestion(_activeQuestion);
    }
}
