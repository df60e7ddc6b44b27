/*
 * Declares five event-handler delegate types. Each one receives the raising object as sender and
 * an argument object whose type name is the delegate's name without the Handler suffix.
 */
namespace AxSZCAPdfSignCtrlLib {
    public delegate void _DSZCAPdfSignCtrlEvents_OnBookMarkSwitchEventHandler(object sender, _DSZCAPdfSignCtrlEvents_OnBookMarkSwitchEvent e);
    public delegate void _DSZCAPdfSignCtrlEvents_OnEndWaitEventHandler(object sender, _DSZCAPdfSignCtrlEvents_OnEndWaitEvent e);
    public delegate void _DSZCAPdfSignCtrlEvents_OnOpenFileEventHandler(object sender, _DSZCAPdfSignCtrlEvents_OnOpenFileEvent e);
    public delegate void _DSZCAPdfSignCtrlEvents_OnPageNoChangedEventHandler(object sender, _DSZCAPdfSignCtrlEvents_OnPageNoChangedEvent e);
    public delegate void _DSZCAPdfSignCtrlEvents_OnStartWaitingEventHandler(object sender, _DSZCAPdfSignCtrlEvents_OnStartWaitingEvent e);
}
