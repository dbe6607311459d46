/*
 * Log, Warning and Error join their arguments with spaces, printing a null as "null". Message
 * wraps rich-text tags around its text before logging it.
 */
using System.Linq;
using UnityEngine;

/// <summary>The game's logger: joins its arguments into one line; Plain builds a styled message.</summary>
public static class D
{
    public static void Log(params object[] args) => Debug.Log(Join(args));

    public static void Warning(params object[] args) => Debug.LogWarning(Join(args));

    public static void Error(params object[] args) => Debug.LogError(Join(args));

    public static Message Plain(object text) => new Message(text?.ToString());

    /// <summary>
    /// For example, Log("hp", null, 3) prints "hp null 3".
    /// </summary>
    private static string Join(object[] args) => string.Join(" ", args.Select(a => a?.ToString() ?? "null"));

    public class Message
    {
        private string _text;

        public Message(string text)
        {
            _text = text;
        }

        public Message Red => Wrap("<color=red>", "</color>");

        public Message Bold => Wrap("<b>", "</b>");

        public void Log() => Debug.Log(_text);

        /// <summary>
        /// This changes _text in place and returns the same instance, so call order sets the
        /// nesting: Plain("x").Red.Bold logs "&lt;b&gt;&lt;color=red&gt;x&lt;/color&gt;&lt;/b&gt;".
        /// </summary>
        private Message Wrap(string open, string close)
        {
            _text = open + _text + close;
            return this;
        }
    }
}
