/*
 * Plays the quiz scene with a three-second timer. A theme is chosen, a question is opened and
 * timed, and its answer is shown. Answered questions are remembered across a scene unload, and
 * theme names are shown split at their capitals.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class QuizTests : GameTest
    {
        /// <summary>
        /// Seeds the questions, builds the quiz with a 3 s timer and steps one frame.
        /// </summary>
        static Jobs.QuizScene Start()
        {
            Jobs.SeedQuestions();
            var quiz = Jobs.BuildQuizScene(timerSeconds: 3);
            EngineHost.Step();
            return quiz;
        }

        static void OpenFirstQuestion(Jobs.QuizScene quiz)
        {
            Jobs.QuizButtons(quiz.Themes).First(b => Jobs.QuizLabel(b) == "Harry Potter").Press();
            Jobs.QuizButtons(quiz.Questions)[0].Press();
        }

        [Fact]
        public void ThemeQuestionTimerAndAnswer()
        {
            var quiz = Start();
            Jobs.QuizButtons(quiz.Themes).First(b => Jobs.QuizLabel(b) == "Harry Potter").Press();
            Assert.Equal("HarryPotter", quiz.Game.background.sprite.name);
            Assert.True(quiz.Questions.gameObject.activeSelf);
            Assert.Equal(new[] { "100", "200" }, Jobs.QuizButtons(quiz.Questions).Select(Jobs.QuizLabel));

            Jobs.QuizButtons(quiz.Questions)[0].Press();
            Assert.Equal("What is the name of Harry's owl?", quiz.QuestionText.text);
            quiz.StartButton.Press();
            // At 1.5 s into 3 s, run in 0.1 s steps, the text shows 1, the fill is about half, and
            // the sound is playing. At 3.5 s the text is 0 and the sound has stopped.
            EngineHost.Run(1.5f, 0.1f);
            Assert.Equal("1", quiz.TimerText.text);
            Assert.InRange(quiz.TimerFill.fillAmount, 0.45f, 0.55f);
            Assert.True(quiz.Sound.isPlaying);
            EngineHost.Run(2, 0.1f);
            Assert.Equal("0", quiz.TimerText.text);
            Assert.False(quiz.Sound.isPlaying);

            // The answer replaces the question in the same text field.
            quiz.AnswerButton.Press();
            Assert.Equal("Hedwig", quiz.QuestionText.text);
        }

        [Fact]
        public void AnsweredQuestionIsNotClickableInTheNextRun()
        {
            var quiz = Start();
            OpenFirstQuestion(quiz);
            quiz.AnswerButton.Press();
            // The answered state survives the unload and rebuild. The first question is disabled,
            // the second is still enabled, and the question list still opens.
            EngineHost.UnloadScenes();

            quiz = Start();
            OpenFirstQuestion(quiz);
            Assert.False(Jobs.QuizButtons(quiz.Questions)[0].interactable);
            Assert.True(Jobs.QuizButtons(quiz.Questions)[1].interactable);
            Assert.True(quiz.Questions.gameObject.activeSelf);
        }

        [Fact]
        public void ThemeLabelsSplitCamelCase()
        {
            var quiz = Start();
            Assert.Equal(new[] { "Harry Potter", "Skyrim", "The Lord Of The Rings", "Witcher" },
                Jobs.QuizButtons(quiz.Themes).Select(Jobs.QuizLabel));
        }
    }
}
