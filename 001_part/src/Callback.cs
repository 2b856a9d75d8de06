/// <summary>
/// Parameterless, void callback delegate.
/// </summary>
public delegate void Callback();
