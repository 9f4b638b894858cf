/*
 * Defines the exception type that analytics code throws, carrying only a message.
 */
using System;

namespace PelreTor
{
    public class AnalyticsException : Exception
    {
        public AnalyticsException(string message)
            : base(message)
        {
        }
    }
}
