/*
 * Exception whose StackTrace returns a trace string passed to its constructor, or null when it is
 * built from a message alone.
 */
using System;

namespace ScheduleUp.Droid.Authentication
{
    public class MultipleAccountException : Exception
    {
        private string _stackTrace;
        public MultipleAccountException(String message) : base(message)
        {
        }

        public MultipleAccountException(String message, string stackTrace) : base(message)
        {
            _stackTrace = stackTrace;
        }

        public override string StackTrace => _stackTrace;
    }
}
