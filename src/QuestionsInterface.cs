using System.Collections.Generic;
using GALMEZA.Patterns;
using GALMEZA.Portable.Pool;
using UnityEngine;

/// <summary>
/// The question list of one theme (screen 1): a pooled button per question.
/// </summary>
public class QuestionsInterface : Singleton<QuestionsInterface>
{
    public Transform QuestionsRoot;

    public void InitQuestions(QuestionStruct theme, GameObject questionButtonPrefab, IEnumerable<QuestionStruct> questions)
    {
        SmartPool.Instance.DespawnAll(QuestionsRoot);
        foreach (QuestionStruct question in questions)
        {
            SmartPool.Instance.Spawn(questionButtonPrefab, QuestionsRoot, Vector3.one)
                .GetComponent<QuestionButton>().InitQuestion(question);
        }
    }
}
