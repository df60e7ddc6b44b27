/*
 * Callback signature for progress notifications carrying a sender and progress arguments.
 */
using System;
using Events;

namespace EventHandlers
{
    delegate void NotifyHandler(
        Object sender, 
        ProgressEventArgs args
    );
}
