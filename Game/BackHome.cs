/// <summary>
/// Callback that takes no arguments and returns nothing, so any parameterless void method fits it.
/// </summary>
public delegate void BackHome();
