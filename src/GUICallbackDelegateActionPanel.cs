/// <summary>
/// Result callback of the action panel: the chosen entry and whether it was long pressed.
/// </summary>
public delegate void GUICallbackDelegateActionPanel(int chosenItem, bool flagLongPress);
