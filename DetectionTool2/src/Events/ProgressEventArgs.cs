// The progress event data of EventHandlers.NotifyHandler, missing from the parts. Its only
// caller passes it through the delegate, so it carries nothing of its own.
using System;

namespace Events
{
    internal class ProgressEventArgs : EventArgs
    {
    }
}
