/// <summary>
/// Two panel kinds declared outside any namespace, Objects as 0 and Properties as 1.
/// </summary>
public enum PanelType
{
    Objects,
    Properties
}
