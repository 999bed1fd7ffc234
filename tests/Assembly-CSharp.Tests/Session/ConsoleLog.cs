using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Assembly_CSharp.Tests.Session
{
    /// <summary>
    /// Takes the place of the console, where the game, the engine stand-in and the server
    /// stand-ins log, and keeps its recent lines for a failing wait to show.
    /// </summary>
    internal class ConsoleLog : TextWriter
    {
        private const int Kept = 3000;
        private readonly Queue<string> _lines = new Queue<string>();
        private readonly StringBuilder _line = new StringBuilder();
        private long _count;

        public static readonly ConsoleLog Instance = Install();

        private static ConsoleLog Install()
        {
            var log = new ConsoleLog();
            Console.SetOut(log);
            Console.SetError(log);
            return log;
        }

        public override Encoding Encoding
        {
            get { return Encoding.UTF8; }
        }

        /// <summary>
        /// How many lines were written so far: the mark that Since reads from.
        /// </summary>
        public long Count
        {
            get
            {
                lock (_lines)
                {
                    return _count;
                }
            }
        }

        public override void Write(char value)
        {
            lock (_lines)
            {
                if (value == '\n')
                {
                    _lines.Enqueue(_line.ToString().TrimEnd('\r'));
                    _line.Clear();
                    _count++;
                    if (_lines.Count > Kept)
                    {
                        _lines.Dequeue();
                    }
                }
                else
                {
                    _line.Append(value);
                }
            }
        }

        public override void Write(string value)
        {
            if (value == null)
            {
                return;
            }
            lock (_lines)
            {
                foreach (var c in value)
                {
                    Write(c);
                }
            }
        }

        /// <summary>
        /// The last lines (at most max) written since the mark.
        /// </summary>
        public string Since(long mark, int max = 200)
        {
            lock (_lines)
            {
                var count = (int)Math.Min(Math.Min(_count - mark, _lines.Count), max);
                return string.Join(Environment.NewLine, _lines.Skip(_lines.Count - count));
            }
        }
    }
}
