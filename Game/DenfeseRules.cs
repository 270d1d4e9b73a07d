/// <summary>
/// Callback that receives one Rule and returns nothing.
/// </summary>
public delegate void DenfeseRules(Rule rule);
