namespace Oblatix.CyveTor.Shared.Plugins.ServiceProviders.Manager
{
    /// <summary>
    /// What a plug-in learns about itself when it is built: its spec and the folder that holds its content.
    /// </summary>
    public class PluginContext
    {
        public PluginContext(PluginSpec spec, string contentDir)
        {
            Spec = spec;
            ContentDir = contentDir;
        }

        public PluginSpec Spec { get; }

        public string ContentDir { get; }
    }
}
