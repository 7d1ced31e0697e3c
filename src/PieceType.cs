/// <summary>
/// Four piece categories with implicit values zero to three, in declaration order.
/// </summary>
public enum PieceType
{
    Hair,
    Shirt,
    Trousers,
    Shoes,
}
