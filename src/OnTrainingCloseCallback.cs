/// <summary>
/// Training closed; validToAutoStaff when the hero may now be assigned where it was picked.
/// </summary>
public delegate void OnTrainingCloseCallback(bool validToAutoStaff);
