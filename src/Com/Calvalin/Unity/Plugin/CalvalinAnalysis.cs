namespace Com.Calvalin.Unity.Plugin
{
    public static class CalvalinAnalysis
    {
        /// <summary>
        /// The analytics the game reports to, created once.
        /// </summary>
        public static Analysis Instance { get; } = new UMengAnalysis();
    }
}
