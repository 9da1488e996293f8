internal interface ITextMapper
{
	string Normalize(string text);

	string Localize(string text);

	string Qualify(string text);
}
