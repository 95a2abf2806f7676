/// <summary>
/// Card categories, where the only member, KongLong, has the explicit value 1.
/// </summary>
public enum CardType
{
    KongLong=1
}
