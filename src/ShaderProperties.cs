/*
 * Singleton holding global shader settings: property IDs that the cloud and sun components use to
 * write globals, a global maximum LOD, and a list of global keywords applied from the context
 * menu. The IDs are 0 until Initialize runs, either from Start or through the Init menu, so writes
 * made before that use ID 0.
 */
using System;
using GALMEZA.Portable.Singletons;
using UnityEngine;

public class ShaderProperties : AutoSingletonMonoBehaviour<ShaderProperties>
{
    [Header("Quad")]
    public Mesh Quad;

    [Header("Shader Lod")]
    public int ShaderLod = 300;

    [Header("Shader Keywords")]
    public ShaderKeyword[] ShaderKeywords = new[]
    {
        new ShaderKeyword
        {
            Keyword = "DIFFUSE_ON",
            IsActive = false
        },
        new ShaderKeyword
        {
            Keyword = "NORMALMAP_ON",
            IsActive = false
        },
        new ShaderKeyword
        {
            Keyword = "SPECULAR_ON",
            IsActive = false
        }
    };

    /// <summary>
    /// IDs cached from Shader.PropertyToID in Initialize; they are internal so SimpleClouds and
    /// SimpleSun can read them directly.
    /// </summary>
    internal int ID_SunCloudColor;
    internal int ID_MoonCloudColor;
    internal int ID_CloudColor;
    internal int ID_CloudDensity;
    internal int ID_CloudSharpness;
    internal int ID_CloudShadow;
    internal int ID_CloudScale;
    internal int ID_CloudUV;
    internal int ID_SkyColor;
    internal int ID_PG_LightColor;

    /// <summary>
    /// Always reports true; the setter discards assignments.
    /// </summary>
    public override bool DontDestroy
    {
        get { return true; }
        set { }
    }

    public void Start()
    {
        Initialize();
    }

    [ContextMenu("Init")]
    public void Initialize()
    {
        ID_SunCloudColor = Shader.PropertyToID("TOD_SunCloudColor");
        ID_MoonCloudColor = Shader.PropertyToID("TOD_MoonCloudColor");
        ID_CloudColor = Shader.PropertyToID("TOD_CloudColor");
        ID_CloudDensity = Shader.PropertyToID("TOD_CloudDensity");
        ID_CloudSharpness = Shader.PropertyToID("TOD_CloudSharpness");
        ID_CloudShadow = Shader.PropertyToID("TOD_CloudShadow");
        ID_CloudScale = Shader.PropertyToID("TOD_CloudScale");
        ID_CloudUV = Shader.PropertyToID("TOD_CloudUV");
        ID_SkyColor = Shader.PropertyToID("PG_SkyColor");
        ID_PG_LightColor = Shader.PropertyToID("_LightColor");
    }

    /// <summary>
    /// Builds a 2 by 2 quad in the XY plane, centred on the origin, with normals along +Z and UVs
    /// spanning minUV to maxUV; the mesh name records that UV range.
    /// </summary>
    public static Mesh CreateQuad(Vector2 minUV, Vector2 maxUV)
    {
        return new Mesh {
            name = "Quad " + minUV + " " + maxUV,
            vertices = new Vector3[] {
                new Vector3(-1, -1, 0),
                new Vector3(-1, 1, 0),
                new Vector3(1, 1, 0),
                new Vector3(1, -1, 0)
            },
            uv = new Vector2[] {
                new Vector2(minUV.x, minUV.y),
                new Vector2(minUV.x, maxUV.y),
                new Vector2(maxUV.x, maxUV.y),
                new Vector2(maxUV.x, minUV.y)
            },
            triangles = new[] {
                0, 3, 2,
                0, 2, 1
            },
            normals = new[] {
                new Vector3(0, 0, 1),
                new Vector3(0, 0, 1),
                new Vector3(0, 0, 1),
                new Vector3(0, 0, 1)
            },
            tangents = new[] {
                new Vector4(1, 0, 0, 1),
                new Vector4(1, 0, 0, 1),
                new Vector4(1, 0, 0, 1),
                new Vector4(1, 0, 0, 1)
            }
        };
    }

    [ContextMenu("SetShaderLOD")]
    public void SetShaderLOD()
    {
        Shader.globalMaximumLOD = ShaderLod;
    }

    [ContextMenu("GetShaderLOD")]
    public void GetShaderLOD()
    {
        ShaderLod = Shader.globalMaximumLOD;
    }

    [ContextMenu("Update ShaderKeywords")]
    public void UpdateShaderKeywords()
    {
        // Writes every entry on each call, so any inactive keyword is disabled globally even if it
        // was enabled elsewhere.
        foreach (var keyword in ShaderKeywords)
        {
            if (keyword.IsActive)
            {
                Shader.EnableKeyword(keyword.Keyword);
            }
            else
            {
                Shader.DisableKeyword(keyword.Keyword);
            }
        }
    }

    [Serializable]
    public class ShaderKeyword
    {
        public bool IsActive;
        public string Keyword = string.Empty;
    }
}
