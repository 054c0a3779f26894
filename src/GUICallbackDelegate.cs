/// <summary>
/// Result callback of a panel or dialog, for example DlgYesNo.YES, -1 for cancel or a chosen index.
/// </summary>
public delegate void GUICallbackDelegate(int result);
