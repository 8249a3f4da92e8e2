/*
 * Shapes of the FAQ JSON: a Faq holds topics, each topic a title and questions, and each question
 * a title, answer and label.
 */
using System.Collections.Generic;

namespace Dalberex.ViewModels.HelpCenter
{
    public sealed class Faq
    {
        public List<Models.Topic> Topics { get; set; }
    }
}

namespace Dalberex.Models
{
    public sealed class Topic
    {
        public string Title { get; set; }

        public List<Question> Questions { get; set; }
    }

    public sealed class Question
    {
        public string Title { get; set; }

        public string Answer { get; set; }

        public string Label { get; set; }
    }
}
