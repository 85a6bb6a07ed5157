/// <summary>
/// Called when the account's session sync has finished; true when it went through.
/// </summary>
public delegate void OnSyncCompletion(bool isSuccess);
