/// <summary>
/// Declares three string-to-string operations, Protect, Unprotect and TryUnprotect, that
/// implementers must supply.
/// </summary>
internal interface ITextMapper
{
	string Protect(string text);

	string Unprotect(string text);

	string TryUnprotect(string text);
}
