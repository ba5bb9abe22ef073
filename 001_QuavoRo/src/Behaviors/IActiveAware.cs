namespace QuavoRo.Behaviors
{
    /// <summary>
    /// A page that knows whether it is the one its tab shows.
    /// </summary>
    public interface IActiveAware
    {
        bool IsActive { get; set; }
    }
}
