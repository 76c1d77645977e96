/*
 * Declares SVFatalException, which derives from System.Exception directly so a catch of
 * SVException does not catch it, and three SVException subclasses whose constructors only forward
 * message and inner exception to the base.
 */
using System;

namespace ZENNEFEN
{
    public class SVFatalException : System.Exception
    {
        public SVFatalException()
        {
        }

        public SVFatalException(string message): base(message)
        {
        }

        public SVFatalException(string message, System.Exception inner): base(message, inner)
        {
        }

 
    }

    public class ExProgrammer : SVException
    {
        public ExProgrammer()
        {
        }

        public ExProgrammer(string message): base(message)
        {
        }

        public ExProgrammer(string message, System.Exception inner)
            : base(message, inner)
        {
        }
    }

    public class ExConstruction : SVException
    {
        public ExConstruction()
        {
        }

        public ExConstruction(string message)
            : base(message)
        {
        }

        public ExConstruction(string message, System.Exception inner)
            : base(message, inner)
        {
        }
    }

    public class ExCalculation : SVException
    {
        /// <summary>
        /// Optional payload; only the message-and-UserData constructor sets it, otherwise it stays
        /// null.
        /// </summary>
        public object UserData;

        public ExCalculation()
        {
        }

        public ExCalculation(string message): base(message)
        {
        }

        public ExCalculation(string message, System.Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Takes UserData instead of an inner exception, so InnerException stays null for objects
        /// made this way.
        /// </summary>
        public ExCalculation(string message, object UserData)
            : base(message)
        {
            this.UserData = UserData;
        }
    }
}
