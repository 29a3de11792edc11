namespace Eco.Welbeto
{
    /// <summary>
    /// Settings shared by the Welbeto modules.
    /// </summary>
    public class Defaults
    {
        /// <summary>
        /// Folder of the config files, relative to the server's working folder.
        /// </summary>
        public const string configsPath = "Configs";
    }
}
