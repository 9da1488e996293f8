/// <summary>
/// Holds two public, mutable integer fields, X and Y, copied by value.
/// </summary>
internal struct Point
{
	public int X;

	public int Y;
}
