/*
 * Turns an exception into text through its ToString, which includes the exception type, message
 * and stack trace.
 */
using System;

namespace GGJ2019.Scripts
{
    public static class ErrorMessage
    {

        public static string create(Exception e)
        {
            return e.ToString();
        }

    }
}
