/*
 * Assembly-level attribute carrying a texture compression type and build tag; Initialize scans
 * loaded assemblies, takes the first carrying the attribute and copies its values into static
 * properties, which stay null until it runs or if none has it.
 */
using System;
using System.Reflection;
using Assets.Model.Base.Common.Logging;

namespace Assets.Model.Base.Common {
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
	public class BuildInfo : System.Attribute {
		private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		public static string TextureCompressionType { get; private set; }
		public static string BuildTag { get; private set; }
		public static BuildInfo Current { get; private set; }

		public string TextureCompression;
		public string Tag;

		public static void Initialize() {
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()) {
				var infos = assembly.GetCustomAttributes(typeof(BuildInfo), false);
				if (infos.Length > 0) {
					Current = (BuildInfo)infos[0];
					break;
				}
			}

			if (Current != null) {
				TextureCompressionType = Current.TextureCompression;
				BuildTag = Current.Tag;
				// Null values are logged as the text null.
				Log.InfoFormat("BuildInfo initialized. Compression type: '{0}', BuildTag: '{1}'", TextureCompressionType ?? "null",
					BuildTag ?? "null");
			} else
				Log.Warn("BuildInfo initialized. No data found");
		}
	}
}
