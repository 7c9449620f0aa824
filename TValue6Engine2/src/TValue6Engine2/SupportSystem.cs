namespace TValue6Engine2
{
    /// <summary>
    /// SupportSystem - the kind of application the engine runs in.
    /// </summary>
    internal static class SupportSystem
    {
        public enum ApplicationType
        {
            Desktop = 0
        }

        /// <summary>
        /// Always reports Desktop, the enum's only member.
        /// </summary>
        public static ApplicationType GetAppType()
        {
            return ApplicationType.Desktop;
        }
    }
}
