namespace Oblatix.CyveTor.Plugins
{
    /// <summary>
    /// The program's translator. The translated texts are not part of this repository, so a key is its own text.
    /// </summary>
    public class Translator : ITranslator
    {
        public string GetTranslation(string key)
        {
            return key;
        }
    }
}
