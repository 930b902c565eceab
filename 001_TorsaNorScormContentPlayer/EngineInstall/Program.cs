namespace EngineInstall
{
    /// <summary>
    /// EngineInstall: creates or upgrades the engine's database schema (see ConsoleApp for the arguments).
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            TorsaNor.ScormContentPlayer.Logic.Upgrade.ConsoleApp.Main(args);
        }
    }
}
