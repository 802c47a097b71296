/// <summary>
/// A callback that receives one transaction and returns nothing.
/// </summary>
public delegate void TransactionSuccessHandler(BaseTransaction transaction);
