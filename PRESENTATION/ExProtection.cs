/*
 * Derives from ZENNEFEN.SVException directly, so a catch of PRESENTATION.SVException does not
 * catch it; constructors just forward.
 */
using System;
using ZENNEFEN;

namespace PRESENTATION
{
    public class ExProtection : ZENNEFEN.SVException 
    {
        public ExProtection()
        {
        }

        public ExProtection(string message) : base(message)
        {
        
        }

        public ExProtection(string message, Exception inner): base(message, inner)
        { 
        }
    }
}
