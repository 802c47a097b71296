/// <summary>
/// Parameterless, valueless delegate for callers that only need notifying.
/// </summary>
public delegate void Callback();
