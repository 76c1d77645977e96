/*
 * Shares its name with ZENNEFEN.SVException and derives from it, so inside PRESENTATION the
 * unqualified name means this subclass.
 */
using System;
using ZENNEFEN;

namespace PRESENTATION
{
    public class SVException : ZENNEFEN.SVException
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
