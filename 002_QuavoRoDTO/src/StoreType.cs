namespace QuavoRo.DTO
{
	/// <summary>
	/// Kinds of store; the numbers are part of the wire format.
	/// </summary>
	public enum StoreType : int
	{
		Web = 1,
        Mobile = 2
	}
}
