namespace Zenderia.Configurator {

	using System.Collections.Generic;

	/// <summary>
	/// Collects the material keys used while a <see cref="ComponentView"/> is being constructed.
	/// </summary>
	public class ComponentCreationContext {

		public List<string> materialKeys = new List<string>();

		/// <summary>
		/// Registers a material key and returns its group index.
		/// </summary>
		/// <param name="materialKey">material key</param>
		/// <returns>index of the key in <see cref="materialKeys"/></returns>
		public int RegisterMaterialKey( string materialKey ) {
			// Keys are deduplicated, so every mesh added with the same key shares one group index;
			// with keys "a", "b", "a" registered in turn the returns are 0, 1, 0.
			int index = materialKeys.IndexOf( materialKey );
			if ( index < 0 ) {
				materialKeys.Add( materialKey );
				index = materialKeys.Count - 1;
			}
			return index;
		}

		public void Clear() {
			materialKeys.Clear();
			// After Clear the list is null, so this context cannot register keys again.
			materialKeys = null;
		}
	}
}
