/*
 * Event data carrying one string payload; it stays null until SetPayload stores a value.
 */
using System;

#pragma warning disable 1591

namespace Events
{
    internal class PayloadEventArgs : EventArgs
    {
        private string payload;

        public string GetPayload()
        {
            return payload;
        }

        public void SetPayload(string d)
        {
            payload = d;
        }
    }
}
