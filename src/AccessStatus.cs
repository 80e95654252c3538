/// <summary>
/// Two access levels; Free is the default value, 0, and Premium is 1.
/// </summary>
public enum AccessStatus
{
    Free,
    Premium
}
