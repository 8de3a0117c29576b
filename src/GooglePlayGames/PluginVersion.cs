namespace GooglePlayGames
{
	/// <summary>
	/// Contains information about the current plugin version.
	/// </summary>
    public class PluginVersion
    {
		/// <summary>
		/// The C++ plugin's per-minor-version tag.
		/// </summary>
        public const string VersionKeyCPP = "00911";

		/// <summary>
		/// The Unity 5 plugin's per-minor-version tag.
		/// </summary>
        public const string VersionKeyU5 = "00915";

		/// <summary>
		/// The Patched Unity 5.06 plugin's per-minor-version tag.
		/// </summary>
        public const string VersionKey27Patch = "00927a";

		/// <summary>
		/// The Jar Resolver's per-minor-version tag.
		/// Issue 1034: https://github.com/playgameservices/play-games-plugin-for-unity/issues/1034. This is used for jar resolver support.
		/// </summary>
		public const string VersionKeyJarResolver = "00928";

		/// <summary>
		/// The Native CRM's per-minor-version tag.
		/// </summary>
		public const string VersionKeyNativeCRM = "00930";

		/// <summary>
		/// The JNI Stats' per-minor-version tag.
		/// </summary>
		public const string VersionKeyJNIStats = "00934";

		/// <summary>
		/// The Jar Resolver DLL Issue.
		/// </summary>
		public const string VersionKeyJarResolverDLL = "00935";

		/// <summary>
		/// The version int corresponding to this build of the SDK.
		/// </summary>
        public const int VersionInt = 2358;

		/// <summary>
        /// The version of this SDK for public consumption.
        /// </summary>
        public const string VersionString = "0.9.36";

        /// <summary>
		/// Yet another version tag.
		/// </summary>
		public const string VersionKey = "00936";

		/// <summary>
		/// Minimum GMS Core version code we require.
		/// </summary>
        public const int MinGmsCoreVersionCode = 8487000;

		/// <summary>
		/// The play services version constraint for GmsCore used by JarResolver.
		/// This decides which major GmsCore version is acceptable.
		/// </summary>
		public const string PlayServicesVersionConstraint = "9+";

    }
}
