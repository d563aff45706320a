/*
 * Loads a texture through the download manager and puts it on the material slot chosen by the
 * mapping type, applying the stored scale and offset to that slot. The material comes from the
 * caller; when the download is destroyed only its main texture is cleared.
 */
namespace Zenderia
{
#pragma warning restore 0618
    using DownLord;
    using UnityEngine;
    using Texture = Zenderia.Model.Texture;

    public class TextureAsset : ILoadingListener<Texture2D>
    {
        private const string PROP_MAIN_TEX = "_MainTex";
        private const string PROP_SPEC_COLOR = "_SpecColor";
        private const string PROP_BUMP_MAP = "_BumpMap";

        private Material targetMaterial;
        private Texture.MappingType mappingType = Texture.MappingType.RGB;
        /// <summary>
        /// Defaults leave tiling untouched: scale one, no offset.
        /// </summary>
        private Vector2 scale = Vector2.one;
        private Vector2 offset = Vector2.zero;

        /// <summary>
        /// targetMaterial must be non-null, since OnDone and OnLoaderDestroy use it without a
        /// check.
        /// </summary>
        public TextureAsset(Material targetMaterial, Texture.MappingType mappingType = Texture.MappingType.RGB)
        {
            this.targetMaterial = targetMaterial;
            this.mappingType = mappingType;
        }
        /// <summary>
        /// Chains to the first constructor for material and mapping, then sets the tiling.
        /// </summary>
        public TextureAsset(Material targetMaterial, Vector2 scale, Vector2 offset, Texture.MappingType mappingType = Texture.MappingType.RGB) : this(targetMaterial, mappingType)
        {
            this.scale = scale;
            this.offset = offset;
        }

        /// <summary>
        /// generateMipmaps only matters if no earlier request for this URL exists.
        /// </summary>
        public void Load(string url, bool generateMipmaps = false)
        {
            DownloadManager.Instance.LoadTexture(url, this, generateMipmaps);
        }

#region LoadingListener implementation
        public void OnProgressUpdate(float progress) { }
        public void OnDone(UnityEngine.Object result)
        {
            OnDone((Texture2D)result);
        }
        public void OnDone(Texture2D texture)
        {
            // A mapping type matching no case leaves the material unchanged.
            switch (mappingType)
            {
                case Texture.MappingType.sssS:
                    targetMaterial.SetTexture(PROP_SPEC_COLOR, texture);
                    targetMaterial.SetTextureScale(PROP_SPEC_COLOR, scale);
                    targetMaterial.SetTextureOffset(PROP_SPEC_COLOR, offset);
                    break;
                case Texture.MappingType.XYZ:
                    targetMaterial.SetTexture(PROP_BUMP_MAP, texture);
                    targetMaterial.SetTextureScale(PROP_BUMP_MAP, scale);
                    targetMaterial.SetTextureOffset(PROP_BUMP_MAP, offset);
                    break;
                case Texture.MappingType.MnnS:
                case Texture.MappingType.nHn:
                case Texture.MappingType.nOn:
                case Texture.MappingType.eee:
                case Texture.MappingType.dRGB:
                case Texture.MappingType.dXYZ:
                    Debug.LogWarning(string.Format("Texture mapping type {0} is not yet supported.", mappingType));
                    break;
                // Undefined is handled like RGB, so a texture of unknown type lands on the main
                // texture.
                case Texture.MappingType.Undefined:
                case Texture.MappingType.RGB:
                case Texture.MappingType.RGBA:
                    targetMaterial.mainTexture = texture;
                    targetMaterial.SetTextureScale(PROP_MAIN_TEX, scale);
                    targetMaterial.SetTextureOffset(PROP_MAIN_TEX, offset);
                    break;
            }

        }
        /// <summary>
        /// Clears only the main texture; slots set for other mapping types keep their texture.
        /// </summary>
        public virtual void OnLoaderDestroy()
        {
            targetMaterial.mainTexture = null;
        }
        /// <summary>
        /// Errors leave the material as it was.
        /// </summary>
        public void OnError()
        {
        }

#endregion

    }
}
