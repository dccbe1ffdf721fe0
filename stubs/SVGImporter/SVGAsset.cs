// Stands in for the SVG importer's SVGAsset: an imported vector graphic kept as a mesh.
using UnityEngine;

namespace SVGImporter
{
	public class SVGAsset : ScriptableObject
	{
		[SerializeField]
		private Mesh _sharedMesh;

		/// <summary>The mesh the graphic was imported into, shared by everything that shows it.</summary>
		public Mesh sharedMesh
		{
			get { return _sharedMesh; }
			set { _sharedMesh = value; }
		}

		/// <summary>A copy of the shared mesh that the caller may change, or null when there is none.</summary>
		public Mesh mesh => _sharedMesh == null ? null : Object.Instantiate(_sharedMesh);

		/// <summary>The graphic's bounds, those of its mesh; empty when it has none.</summary>
		public Bounds bounds => _sharedMesh == null ? new Bounds() : _sharedMesh.bounds;
	}
}
