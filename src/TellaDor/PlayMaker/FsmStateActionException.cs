/*
 * Exception type for errors raised by FSM state actions, with a message-only constructor and an
 * inner-exception constructor.
 */
using System;

namespace TellaDor.PlayMaker
{
    public class FsmStateActionException : Exception
    {
        public FsmStateActionException(string message) : base(message)
        {
        }

        public FsmStateActionException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
