/*
 * Panel singleton that shows a question's text; ShowAnswer flags the question as shown, saves it
 * through QuestionManager and replaces the text with the answer.
 */
using GALMEZA.Patterns;
using UnityEngine.UI;

public class QuestionPanel : Singleton<QuestionPanel>
{
    public Text questionText;
    private QuestionStruct activeQuestion;

    public void ShowAnswer()
    {
        activeQuestion.IsShowed = true;
        Singleton<QuestionManager>.Instance.SetShowed(activeQuestion);
        questionText.text = activeQuestion.Answer;
    }

    /// <summary>
    ///     Sets a question in UI. Use it before show.
    /// </summary>
    public void InitQuestion(QuestionStruct question)
    {
        activeQuestion = question;
        questionText.text = question.Question;
    }
}
