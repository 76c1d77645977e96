/*
 * Base of ExProgrammer, ExConstruction, ExCalculation and the PRESENTATION exceptions; its
 * constructors only forward to Exception.
 */
using System;

namespace ZENNEFEN
{
	public class SVException : Exception
	{
        public SVException()
        {
        }

        public SVException(string message) : base(message)
        {
        }

        public SVException(string message, Exception inner)
            : base(message, inner)
        {
        }


	}

}
