/*
 * Units for counting stock; numbering starts at 1, so the default 0 matches no member.
 */
namespace QuavoRo.DTO
{
    public enum StockType
    {
        Piece = 1,
        kg = 2,
        gram = 3,
        None = 4
    };

}
