/*
 * Defines the kinds of message the migrator prints: error text, info text and a progress number,
 * each a nested subtype that the console writer matches by type.
 */
using System;

namespace CyveTor.Client.Win.Migrator.Infrastructure.ConsoleWriting
{
    public class ConsoleEntry
    {
        /// <summary>
        /// Private, so only the nested classes can derive and no other entry kind can exist.
        /// </summary>
        private ConsoleEntry()
        {
        }

        public class Error : ConsoleEntry
        {
            public string Message { get; }

            public Error(string message)
            {
                Message = message;
            }
        }

        public class Info : ConsoleEntry
        {
            public string Message { get; }

            public Info(string message)
            {
                Message = message;
            }
        }

        public class Progress : ConsoleEntry
        {
            public int Value { get; }

            public Progress(int value)
            {
                Value = value;
            }
        }
    }
}
