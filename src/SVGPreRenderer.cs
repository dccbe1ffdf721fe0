/*
 * Renders SVG meshes into Texture2D images and caches them per asset, width, height and aspect
 * flag. On a cache miss, GetPrerendered draws the asset's shared mesh with preRenderingMaterial
 * into a temporary render texture. The mesh is scaled by the viewport from GetDrawingDimensions,
 * and the pixels are then copied into a new texture. The static instance is the component that ran
 * Awake last.
 */
using SVGImporter;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SVGPreRenderer : MonoBehaviour {

    public class PreRenderParameters
    { 
        public int x;
        public int y;
        public bool preserveAspect;

        public override bool Equals(object obj)
        {
            // Only an exact PreRenderParameters matches; an instance of a subclass is never equal.
            if((null == obj) || (obj.GetType() != typeof(PreRenderParameters)))
            {
                return false;
            }

            PreRenderParameters other = (PreRenderParameters)obj;

	        return other.x == x && other.y == y && other.preserveAspect == preserveAspect; 
        }

        public override int GetHashCode()
        {
            // Combines x and y with the usual multiply-by-31 scheme and XORs in the flag. The
            // unchecked block lets overflow wrap.
            unchecked
            {
                return ((17 * 31 + x.GetHashCode()) * 31 + y.GetHashCode()) ^ preserveAspect.GetHashCode();
            }
        }

        public PreRenderParameters(int x, int y, bool preserveAspect)
        {
            this.x = x;
            this.y = y;
            this.preserveAspect = preserveAspect;
        }
    }

    private static SVGPreRenderer _instance;
    public static SVGPreRenderer instance { get { return _instance; } }

    public Material preRenderingMaterial;
    public Material renderingMaterial;

    /// <summary>
    /// For each asset, a list of parameter and texture pairs. Initialize creates it lazily on first
    /// use.
    /// </summary>
    Dictionary<SVGAsset, List<Tuple<PreRenderParameters, Texture2D>>> prerenders;

    public void Awake()
    {
        _instance = this;
    }

    private void Initialize()
    {
        if (prerenders == null)
            prerenders = new Dictionary<SVGAsset, List<Tuple<PreRenderParameters, Texture2D>>>();
    }

    public Texture2D GetPrerendered(SVGAsset asset, int sizeX, int sizeY, bool preserveAspect = false)
    {
        Initialize();

        var rect = GetDrawingDimensions(asset, preserveAspect);

        List<Tuple<PreRenderParameters, Texture2D>> perParamsTexPair;
        if (!prerenders.TryGetValue(asset, out perParamsTexPair))
        {
            perParamsTexPair = new List<Tuple<PreRenderParameters, Texture2D>>();
            prerenders.Add(asset, perParamsTexPair);
        }

        // A match needs the same width, height and aspect flag, and the first such pair is used.
        var texture = perParamsTexPair
            .Where(e => (e.obj1.x == sizeX && e.obj1.y == sizeY && e.obj1.preserveAspect == preserveAspect))
            .Select(e => e.obj2).FirstOrDefault();

        if (texture == null)
        { 
            // No depth buffer and 8 antialiasing samples. The texture is borrowed from Unity's
            // pool and is released below.
            var rt = RenderTexture.GetTemporary(sizeX, sizeY, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Default, 8);
            RenderTexture.active = rt;
            GL.Clear(true, true, new Color(1.0f, 1.0f, 1.0f, 0.0f));
            var bounds = new Vector3(asset.sharedMesh.bounds.extents.x, asset.sharedMesh.bounds.extents.y, asset.sharedMesh.bounds.extents.z);
            // The shader scale is the inverse of the viewport width and height. For example, a 100
            // by 50 viewport gives (0.01, 0.02, 1).
            bounds.x = 1f / rect.z;
            bounds.y = 1f / rect.w;
            bounds.z = 1;
            preRenderingMaterial.SetVector("_Scale", bounds);
            preRenderingMaterial.SetPass(0);

            Graphics.DrawMeshNow(asset.sharedMesh, Matrix4x4.identity);

            // The new texture is put in prerenders, so later calls reuse it.
            var result = new Texture2D(sizeX, sizeY, TextureFormat.ARGB32, false);
            // ReadPixels copies from the active render texture, so rt must stay active until this
            // point. Apply then uploads the pixels.
            result.ReadPixels(new Rect(0, 0, sizeX, sizeY), 0, 0);
            result.Apply();
            perParamsTexPair.Add(new Tuple<PreRenderParameters, Texture2D>(new PreRenderParameters(sizeX, sizeY, preserveAspect), result));

            RenderTexture.active = null;
            RenderTexture.ReleaseTemporary(rt);
            return result;
        }

        return texture;
    }

    private Vector4 GetDrawingDimensions(SVGAsset svg, bool shouldPreserveAspect)
    {
        Mesh mesh = svg.mesh;
        Vector2 size = mesh == null ? Vector2.zero : (Vector2)mesh.bounds.size;
        var viewport = new Rect(Vector2.zero, svg.bounds.extents * 2);

        // A zero-size or missing mesh skips the fit and keeps the full viewport.
        if (shouldPreserveAspect && size.sqrMagnitude > 0f)
        {
            float svgRatio = size.x / size.y;
            float imageRatio = viewport.width / viewport.height;

            // Example: a 200 by 100 mesh (ratio 2) in a 100 by 100 viewport (ratio 1) narrows the
            // height to 50 and moves y to 25, giving (0, 25, 100, 50).
            if (svgRatio > imageRatio)
            {
                float oldHeight = viewport.height;
                viewport.height = viewport.width * (1f / svgRatio);
                viewport.y += (oldHeight - viewport.height) * 0.5f;
            }
            else
            {
                float oldWidth = viewport.width;
                viewport.width = viewport.height * svgRatio;
                viewport.x += (oldWidth - viewport.width) * 0.5f;
            }
        }
        return new Vector4(viewport.x, viewport.y, viewport.width, viewport.height);
    }
}
