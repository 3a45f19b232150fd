using UnityEngine;

namespace UnityEngine.UI
{
	/// <summary>
	/// Empty graphic that doesn't get rasterized, but still catches raycasts as it's a graphic.
	/// </summary>

	public class Empty4Raycast : MaskableGraphic
	{
		protected Empty4Raycast()
		{
			// Selects the VertexHelper path, so the OnPopulateMesh override below is the one that
			// runs.
			useLegacyMeshGeneration = false;
		}

		protected override void OnPopulateMesh(VertexHelper toFill)
		{
			toFill.Clear();
		}
	}
}
