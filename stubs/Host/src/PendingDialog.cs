// Stand-in for the phone's dialogs: an alert, action sheet, prompt or picker list waiting for an answer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalberex.Host
{
    public sealed class PendingDialog
    {
        private readonly Func<string, bool> _answer;

        internal PendingDialog(string kind, string title, string message, IEnumerable<string> choices, Func<string, bool> answer)
        {
            Kind = kind;
            Title = title;
            Message = message;
            Choices = choices.Where(c => !string.IsNullOrEmpty(c)).ToList();
            _answer = answer;
        }

        public string Kind { get; }

        public string Title { get; }

        public string Message { get; }

        public IReadOnlyList<string> Choices { get; }

        public override string ToString()
        {
            var message = string.IsNullOrEmpty(Message) ? string.Empty : " " + Message.Replace("\n", "\\n");
            return $"{Kind} \"{Title}\":{message} " + string.Join(" ", Choices.Select(c => $"[{c}]"));
        }

        internal bool Answer(string text)
        {
            return _answer(text);
        }

        internal string Choice(string text)
        {
            return Choices.FirstOrDefault(c => c == text) ?? Choices.FirstOrDefault(c => string.Equals(c, text, StringComparison.OrdinalIgnoreCase));
        }
    }
}
