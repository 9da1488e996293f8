/*
 * Maps a translation key to the text shown for it.
 */
namespace Oblatix.CyveTor.Plugins
{
    public interface ITranslator
    {
        string GetTranslation(string key);
    }
}
