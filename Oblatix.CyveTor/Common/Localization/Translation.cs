using Oblatix.CyveTor.Plugins;

namespace Oblatix.CyveTor.Common.Localization
{
    /// <summary>
    /// The translations of the client's current language, by key.
    /// </summary>
    public class Translation
    {
        private readonly ITranslator _translator;

        public Translation(ITranslator translator)
        {
            _translator = translator;
        }

        public static Translation Current { get; set; } = new Translation(new Translator());

        public string this[string key] => _translator.GetTranslation(key);
    }
}
