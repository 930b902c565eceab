/*
 * Holds a manifest's file path and whether it lies below the package root, both fixed at
 * construction.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Helpers {
	public class ManifestPath {
		public bool IsBelowPackageRoot { get; private set; }
		public string Path { get; private set; }

		public ManifestPath(bool isBelowPackageRoot, string path) {
			IsBelowPackageRoot = isBelowPackageRoot;
			Path = path;
		}
	}
}
