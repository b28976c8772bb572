/// <summary>
/// Void callback handed the ScratchButton that raised it, so one handler can serve many buttons.
/// </summary>
public delegate void ScratchButtonDelegate(ScratchButton sender);
