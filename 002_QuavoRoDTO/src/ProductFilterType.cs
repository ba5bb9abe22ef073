/*
 * Filter kinds numbered 1 to 6, matching ProductFilterType on FilterDTO.
 */
namespace QuavoRo.DTO
{
    public enum ProductFilterType:int
    {
        Price = 1,
        Brand = 2,
        Size = 3,
        Color = 4,
        OneChoiceAttribute = 5,
        MultipleChoiceAttribute = 6
    }
}
