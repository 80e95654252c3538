// Stand-in for the SVG importer's renderer (SVGImporter.SVGRenderer) and the vector graphics it draws: plain
// data the scripts recolour; UpdateRenderer has nothing to redraw here.
using System;
using UnityEngine;

namespace SVGImporter
{
	[Serializable] public class SVGFill { public Color color = Color.white; }
	[Serializable] public class SVGShape { public SVGFill fill = new SVGFill(); }
	[Serializable] public class SVGLayer { public SVGShape[] shapes = new SVGShape[0]; }
	[Serializable] public class SVGAsset { public SVGLayer[] layers = new SVGLayer[0]; }

	public class SVGRenderer : MonoBehaviour
	{
		public SVGAsset vectorGraphics = new SVGAsset();
		public Color color = Color.white;
		public MeshFilter meshFilter => GetComponent<MeshFilter>();
		public void UpdateRenderer() { }   // no renderer to update
	}
}
