/// <summary>
/// Names the two currencies a price can be paid in, gold or ruby.
/// </summary>
public enum PayKind
{
    Gold,
    Ruby
}
