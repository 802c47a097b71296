/// <summary>
/// A store purchase ended.
/// </summary>
public delegate void IAPCompleteCallback(IPurchaseResult result);
