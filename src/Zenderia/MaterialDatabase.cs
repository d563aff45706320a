/*
 * Keeps static caches that map material identifiers to shared MaterialDispatcher objects, plus
 * MaterialTarget, which sets one renderer slot. GetMaterialIndex interns identifiers as list
 * positions, and GetMaterial(int, category) turns such a position into a dispatcher built from a
 * bundled resource or, failing that, from the category default while a catalog request is made.
 * GetMaterial(string) creates a placeholder copy of a default material keyed by name and asks the
 * configurator for its data; OnMaterialLoaded and OnTexturesLoaded then change that same material
 * and dispatch it. Dirty flags, Clear, ClearDirty and CombineAll manage the cached dispatchers
 * between builds.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One material slot of one renderer; each dispatcher keeps its own list of these.
/// </summary>
public struct MaterialTarget
{
    public Renderer renderer;
    public int index;

    public MaterialTarget(Renderer renderer)
    {
        this.renderer = renderer;
        // Slot 0, which SetMaterial sets through Renderer.material.
        this.index = 0;
    }
    
    public MaterialTarget(Renderer renderer, int index)
    {
        this.renderer = renderer;
        this.index = index;
    }
    
    public void SetMaterial(Material material)
    {
        if (renderer == null)
        {
            return;
        }

        // Index 0, and any negative value, sets the primary material directly; higher slots go
        // through the copied array, which must have that many entries.
        if (index < 1)
        {
            renderer.material = material;
        }
        else
        {
            // The array is a copy, so it has to be written back to the renderer.
            Material[] materials = renderer.materials;
            materials[index] = material;
            renderer.materials = materials;
        }

        //we need to reset the fader for renderer or it will skip the opacity setter! (or it will reset changed opacity value)
        Fader fader = renderer.GetComponent<Fader>();
        if (fader != null)
        {
            fader.Setup();
        }
    }
}

namespace Zenderia
{
    public class MaterialDatabase
    {
        /// <summary>
        /// Cache record pairing a dispatcher with how its material was obtained, which decides
        /// whether Clear and ClearDirty destroy it.
        /// </summary>
        public class MaterialEntry
        {
            public MaterialDatabase.ObjectSource sourceType;
            public MaterialDispatcher materialDispatcher;
            /// <summary>
            /// Set for every entry by MarkAllDirty and cleared by MarkUndirty; ClearDirty removes
            /// index-keyed entries that are still set.
            /// </summary>
            public bool dirty = false;

            public MaterialEntry()
            {
            }

            public MaterialEntry(MaterialDispatcher materialDispatcher, ObjectSource sourceType)
            {
                this.materialDispatcher = materialDispatcher;
                this.sourceType = sourceType;
            }

            /// <summary>
            /// Clearing the flag also calls the dispatcher, so materialDispatcher must be assigned;
            /// the parameterless constructor leaves it null.
            /// </summary>
            public void SetDirty(bool dirty)
            {
                this.dirty = dirty;
                if (!dirty)
                {
                    materialDispatcher.MarkDownloadDirty(false);
                }
            }
        }

        public enum ObjectSource
        {
            Generated,
            Resource,
            UnityAsset
        }

        public enum MaterialCategory
        {
            Default,
            Wall,
            Floor
        }

        /// <summary>
        /// Resource path pieces: for the wall default, GetMaterial joins WallMaterials and
        /// MAT_wall_ with Path.Combine and appends default.
        /// </summary>
        const string PREFIX_DEFAULT = "Zenderia-";
        const string PREFIX_FLOOR = "MAT_floor_";
        const string PREFIX_WALL = "MAT_wall_";

        const string FOLDER_FLOOR = "FloorMaterials";
        const string FOLDER_WALL = "WallMaterials";

        const string MAT_DEFAULT = "default";

        /// <summary>
        /// Interning list in which an identifier's position is its material index; nothing in this
        /// class removes or reorders entries, so issued indices stay valid.
        /// </summary>
        static List<MaterialIdentifier> materialIdentifiers = new List<MaterialIdentifier>();
        /// <summary>
        /// Dispatcher cache for catalog materials, keyed by material index.
        /// </summary>
        static Dictionary<int, MaterialEntry> materials = new Dictionary<int, MaterialEntry>();
        /// <summary>
        /// Dispatcher cache for configurator materials from GetMaterial(string), keyed by material
        /// name.
        /// </summary>
        static Dictionary<string, MaterialEntry> rMaterials = new Dictionary<string, MaterialEntry>();

        /// <summary>
        /// Default materials per category, loaded on first access.
        /// </summary>
        static Material _defaultMaterialDefault, _defaultMaterialFloor, _defaultMaterialWall;

        /// <summary>
        /// Shared per-category dispatchers from GetDefaultMaterialDispatcher; Clear only empties
        /// their targets, so the objects persist.
        /// </summary>
        static MaterialDispatcher defaultMaterialDispatcherDefault, defaultMaterialDispatcherFloor, defaultMaterialDispatcherWall;

        /// <summary>
        /// Equal identifiers, as IndexOf compares them, share one index: the first new identifier
        /// gets 0, the next distinct one 1, and repeating the first gives 0 again. A null or empty
        /// id gives -1, which GetMaterialDispatcher treats as the category default.
        /// </summary>
        public static int GetMaterialIndex(MaterialIdentifier materialIdentifier)
        {
            if (string.IsNullOrEmpty(materialIdentifier.id))
            {
                return -1;
            }
            int materialIndex = materialIdentifiers.IndexOf(materialIdentifier);
            if (materialIndex < 0)
            {
                materialIndex = materialIdentifiers.Count;
                materialIdentifiers.Add(materialIdentifier);
            }
            return materialIndex;
        }

        public static MaterialIdentifier GetMaterialIdentifier(int materialIndex)
        {
            // Throws for -1 or for any index that GetMaterialIndex has not issued.
            return materialIdentifiers[materialIndex];
        }

        public static bool WallMaterialIdIsDefault(string materialId)
        {
            return MaterialIdIsDefault(materialId, PREFIX_WALL);
        }

        public static bool FloorMaterialIdIsDefault(string materialId)
        {
            return MaterialIdIsDefault(materialId, PREFIX_FLOOR);
        }

        /// <summary>
        /// True for a null or empty id, and for an id that ends with the prefix directly followed
        /// by default.
        /// </summary>
        static bool MaterialIdIsDefault(string materialId, string prefix)
        {
            if (string.IsNullOrEmpty(materialId))
            {
                return true;
            }
            if (materialId.EndsWith(MAT_DEFAULT))
            {
                int prefixLength = prefix.Length;
                // Example with PREFIX_WALL: "abc/MAT_wall_default" has length 20, so the start is
                // 20 - 9 - 7 = 4, and the nine characters read there are "MAT_wall_", giving true.
                int substringBegin = materialId.Length - prefixLength - MAT_DEFAULT.Length;
                // Ids shorter than the prefix plus default, such as plain default, are not counted
                // as default.
                if (substringBegin < 0)
                {
                    return false;
                }
                return materialId.Substring(substringBegin, prefixLength) == prefix;
            }
            return false;
        }

        public static Material defaultMaterial
        {
            get
            {
                // Unity's null check is also true for a destroyed material, so the asset is loaded
                // again in that case.
                if (_defaultMaterialDefault == null)
                {
                    // The folder and prefix come first; GetMaterial appends default to them.
                    _defaultMaterialDefault = GetMaterial(MAT_DEFAULT, Path.Combine("Default/", PREFIX_DEFAULT));
                }
                return _defaultMaterialDefault;
            }
        }

        public static Material defaultMaterialFloor
        {
            get
            {
                if (_defaultMaterialFloor == null)
                {
                    _defaultMaterialFloor = GetMaterial(MAT_DEFAULT, Path.Combine(FOLDER_FLOOR, PREFIX_FLOOR));
                }
                return _defaultMaterialFloor;
            }
        }

        public static Material defaultMaterialWall
        {
            get
            {
                if (_defaultMaterialWall == null)
                {
                    _defaultMaterialWall = GetMaterial(MAT_DEFAULT, Path.Combine(FOLDER_WALL, PREFIX_WALL));
                }
                return _defaultMaterialWall;
            }
        }

        /// <summary>
        /// One dispatcher per category is shared by every mesh. Floor combines on the Floor layer,
        /// Wall on StaticStructure, and anything else on Default with the plain default material.
        /// </summary>
        public static MaterialDispatcher GetDefaultMaterialDispatcher(MaterialCategory category)
        {
            // The first switch returns a cached dispatcher; on a miss the second switch creates
            // and caches one with that category's default material and layer.
            switch (category)
            {
                case MaterialCategory.Floor:
                    if (defaultMaterialDispatcherFloor != null)
                    {
                        return defaultMaterialDispatcherFloor;
                    }
                    break;
                case MaterialCategory.Wall:
                    if (defaultMaterialDispatcherWall != null)
                    {
                        return defaultMaterialDispatcherWall;
                    }
                    break;
                default:
                    if (defaultMaterialDispatcherDefault != null)
                    {
                        return defaultMaterialDispatcherDefault;
                    }
                    break;
            }
            switch (category)
            {
                case MaterialCategory.Floor:
                    defaultMaterialDispatcherFloor = new MaterialDispatcher(defaultMaterialFloor, Layer.Floor);
                    return defaultMaterialDispatcherFloor;
                case MaterialCategory.Wall:
                    defaultMaterialDispatcherWall = new MaterialDispatcher(defaultMaterialWall, Layer.StaticStructure);
                    return defaultMaterialDispatcherWall;
                default:
                    defaultMaterialDispatcherDefault = new MaterialDispatcher(defaultMaterial);
                    return defaultMaterialDispatcherDefault;
            }
        }

        /// <summary>
        /// Results are cached by index alone, so the category given on the first call wins for
        /// every later call with the same index.
        /// </summary>
        public static MaterialDispatcher GetMaterial(int materialIndex, MaterialCategory category)
        {
            MaterialEntry e;
            if (materials.TryGetValue(materialIndex, out e))
            {
                return e.materialDispatcher;
            }
            e = new MaterialEntry();
            Material material = null;
            MaterialDispatcher materialDispatcher;

            // The combined id is reduced to a catalog object id, which is used to look for a
            // bundled material.
            string catalogObjectId = Rapi.CatalogItem.GetObjectIdFromCombinedId(GetMaterialIdentifier(materialIndex).id);
            if (!String.IsNullOrEmpty(catalogObjectId))
            {
                // Every category except Wall, Default included, looks in the floor folder.
                if (category == MaterialCategory.Wall)
                {
                    material = Resources.Load<Material>(Path.Combine(FOLDER_WALL, catalogObjectId));
                }
                else
                {
                    material = Resources.Load<Material>(Path.Combine(FOLDER_FLOOR, catalogObjectId));
                }
            }

            // Floor combines on the Floor layer, Wall on StaticStructure, and any other category
            // on Default.
            int layer = Layer.Default;
            switch (category)
            {
                case MaterialCategory.Floor:
                    layer = Layer.Floor;
                    break;
                case MaterialCategory.Wall:
                    layer = Layer.StaticStructure;
                    break;
            }
            // With no bundled material, the dispatcher starts with the category default and the
            // catalog is asked; OnCatalogItemLoaded then loads the asset and dispatches it to the
            // targets assigned by then.
            if (material == null)
            {
                if (category == MaterialCategory.Wall)
                {
                    material = defaultMaterialWall;
                }
                else if (category == MaterialCategory.Floor)
                {
                    material = defaultMaterialFloor;
                }
                else
                {
                    material = defaultMaterial;
                }
                materialDispatcher = new MaterialDispatcher(material, layer);
                e.sourceType = ObjectSource.UnityAsset;
                Rapi.Interface.RequestCatalogItem(materialDispatcher, GetMaterialIdentifier(materialIndex).id);
            }
            else
            {
                // A bundled resource is used as it is, with no catalog request.
                materialDispatcher = new MaterialDispatcher(material, layer);
                e.sourceType = ObjectSource.Resource;
            }
            
            e.materialDispatcher = materialDispatcher;
            materials[materialIndex] = e;
            return materialDispatcher;
        }

        /// <summary>
        /// A cached entry is reused only while its material still exists; a null material drops the
        /// entry, and a fresh one is made below.
        /// </summary>
        public static MaterialDispatcher GetMaterial(string materialKey)
        {
            MaterialEntry e;
            if (rMaterials.TryGetValue(materialKey, out e))
            {
                if (e.materialDispatcher.material != null)
                {
                    return e.materialDispatcher;
                }
                rMaterials.Remove(materialKey);
            }
            e = new MaterialEntry();
            MaterialDispatcher materialDispatcher;
            // new Material copies the shared default asset, so the shading and texture callbacks
            // change this copy and not the asset.
            Material material = new Material(Resources.Load<Material>("Materials/Default"));
            material.name = materialKey;

            materialDispatcher = new MaterialDispatcher(material, Layer.Default);

            e.sourceType = ObjectSource.UnityAsset;
            e.materialDispatcher = materialDispatcher;
            // The entry is stored before the request so the callbacks can find it by key; an empty
            // key is cached but never requested.
            rMaterials[materialKey] = e;

            if (!string.IsNullOrEmpty(materialKey))
            {
                Zenderia.Configurator.ConfiguratorInterface.RequestMaterial(materialKey);
            }
            return materialDispatcher;
        }

        /// <summary>
        /// Keys not in the name cache are ignored.
        /// </summary>
        public static void OnMaterialLoaded(string materialKey, Zenderia.Model.Shading shading)
        {
            MaterialEntry e;
            if (rMaterials.TryGetValue(materialKey, out e))
            {
                if (e.materialDispatcher.material != null)
                {
                    Material material = e.materialDispatcher.material;
                    
                    // Smoothness is inverted roughness: roughness 0.3 gives smoothness 0.7.
                    MaterialUtils.SetStandardShaderSmoothness(material, 1f - shading.roughness);

                    //NOTE: if set to 0.0f, metalness is ignored; this could be configurable, but I don't see the purpose in having non-metallic materials with metallic parameters; if required, it will have to be implemented completely (it seems that our Standard Shader doesn't support non-metallic materials (?))
                    if (shading.metallic > 0.0f)
                    {
                        MaterialUtils.SetStandardShaderMetallic(material, shading.metallic);
                    }

                    //if custom chrome shader is used, main color and basecolor fields are swapped, making it hard to use default shader as basis (eg. blending with textures); user have to use custom shader, or add custom fields to the material, with some custom shader eg.: https://www.raywenderlich.com/974-shaders-101-display-depth-information-in-your-scene
                    if (RenderSettings.customReflection != null && shading.metallic == 1.0f && shading.roughness == 0.0f)
                    {
                        material.shader = Shader.Find("Custom/Chrome");
                        material.color = shading.basecolor;
                    }
                    else
                    {
                        material.color = shading.color;
                    }

                    // Alpha cutoff takes priority over partial alpha; with neither, the shader
                    // mode is left as it was.
                    if (shading.alphaCutoff > 0f)
                    {
                        MaterialUtils.SetStandardShaderMode(material, MaterialUtils.StandardShaderMode.Cutout);
                        MaterialUtils.SetStandardShaderAlphaCutoff(material, shading.alphaCutoff);
                    }
                    else if (shading.alpha < 1f)
                    {
                        MaterialUtils.SetStandardShaderMode(material, MaterialUtils.StandardShaderMode.Transparent);
                    }

                    // The material object is the one already dispatched; dispatching it again
                    // re-runs each target's SetMaterial, including the fader reset.
                    e.materialDispatcher.DispatchMaterial(material);
                }
                else
                {
                    Debug.LogError("OnMaterialLoaded: Couldn't find material " + materialKey);
                    rMaterials.Remove(materialKey);
                }
            }
        }

        /// <summary>
        /// The entry is kept while it still has a material, so the placeholder stays in use.
        /// </summary>
        public static void OnMaterialLoadedError(string materialKey)
        {
            Debug.LogError(string.Format("OnMaterialLoadedError {0}", materialKey));
            MaterialEntry e;
            if (rMaterials.TryGetValue(materialKey, out e))
            {
                if (e.materialDispatcher.material == null)
                {
                    rMaterials.Remove(materialKey);
                }
            }
        }

       /// <summary>
       /// Textures are applied to the cached placeholder material; a missing key does nothing, and
       /// a null material drops the entry.
       /// </summary>
       public static void OnTexturesLoaded(string materialKey, Zenderia.Model.Texture[] textures)
       {
           MaterialEntry e;
           if (rMaterials.TryGetValue(materialKey, out e))
           {
               if (e.materialDispatcher.material == null)
               {
                   rMaterials.Remove(materialKey);
                   Debug.LogError("OnTexturesLoaded: Couldn't find material " + materialKey);
                   return;
               }
               
               bool containsTransparency = false;
               
               //due to messed up Zenderia API materials.json, there is a risk that we will have multiple textures defined with same MappingType; we will use the largest texture in that case
               Dictionary<Zenderia.Model.Texture.MappingType, Zenderia.Model.Texture> texturesWithMappingType = new Dictionary<Zenderia.Model.Texture.MappingType, Zenderia.Model.Texture>();
               foreach (Zenderia.Model.Texture t in textures)
               {
                   if (texturesWithMappingType.ContainsKey(t.mappingType))
                   {
                       // Duplicate mapping types keep the texture with more pixels by squared
                       // size: 2048x1024 gives 5242880, which beats 2097152 for 1024x1024.
                       if (texturesWithMappingType[t.mappingType].pixelSize.sqrMagnitude < t.pixelSize.sqrMagnitude)
                       {
                           texturesWithMappingType[t.mappingType] = t;
                       }
                   }
                   else
                   {
                       texturesWithMappingType[t.mappingType] = t;
                   }
               }

               // Any RGBA texture switches an opaque material to transparent; cutout and
               // transparent modes are kept.
               containsTransparency = texturesWithMappingType.ContainsKey(Zenderia.Model.Texture.MappingType.RGBA);
               
               if (containsTransparency && MaterialUtils.GetStandardShaderMode(e.materialDispatcher.material) == MaterialUtils.StandardShaderMode.Opaque)
               {
                   MaterialUtils.SetStandardShaderMode(e.materialDispatcher.material, MaterialUtils.StandardShaderMode.Transparent);
               }
               foreach (KeyValuePair<Zenderia.Model.Texture.MappingType, Zenderia.Model.Texture> pair in texturesWithMappingType)
               {
                   string url = pair.Value.url;
                   // One load per remaining mapping type, each with its own scale and a zero
                   // offset.
                   TextureAsset textureAsset = new TextureAsset(e.materialDispatcher.material, pair.Value.textureScale, Vector2.zero,
                       pair.Value.mappingType);
                   textureAsset.Load(url, true);
               }
           }
       }

        /// <summary>
        /// As with OnMaterialLoadedError, the entry is dropped only when its material is already
        /// gone.
        /// </summary>
        public static void OnTexturesLoadedError(string materialKey)
        {
            Debug.LogError(string.Format("OnTexturesLoadedError id:{0}", materialKey));
            MaterialEntry e;
            if (rMaterials.TryGetValue(materialKey, out e))
            {
                if (e.materialDispatcher.material == null)
                {
                    rMaterials.Remove(materialKey);
                    return ;
                }
            }
        }

        /// <summary>
        /// Destroy on each dispatcher only drops references; the material copies themselves are not
        /// destroyed here.
        /// </summary>
        public static void ClearComponentMaterials(bool clearCached = false)
        {
            foreach (var component in rMaterials.Values)
            {
                component.materialDispatcher.Destroy();
            }
            rMaterials.Clear();
        }

        /// <summary>
        /// Loads prefix plus id, falls back to prefix plus default with a warning, and returns null
        /// if that is missing too.
        /// </summary>
        static Material GetMaterial(string materialId, string prefix)
        {
            string materialName = string.Format("{0}{1}", prefix, materialId);
            Material material = Resources.Load<Material>(materialName);
            if (material == null)
            {
                Debug.LogWarning(string.Format("Couldn't find Material {0}", materialName));
                materialName = string.Format("{0}{1}", prefix, MAT_DEFAULT);
                material = Resources.Load<Material>(materialName);
            }
            
            return material;
        }

        /// <summary>
        /// Combines the three default dispatchers and every index-keyed dispatcher; name-keyed
        /// materials are not combined.
        /// </summary>
        public static void CombineAll()
        {
            if (defaultMaterialDispatcherDefault != null)
            {
                defaultMaterialDispatcherDefault.CombineTargets(false);
            }
            if (defaultMaterialDispatcherFloor != null)
            {
                defaultMaterialDispatcherFloor.CombineTargets(false);
            }
            if (defaultMaterialDispatcherWall != null)
            {
                defaultMaterialDispatcherWall.CombineTargets(false);
            }

            foreach (MaterialEntry materialEntry in materials.Values) {
                materialEntry.materialDispatcher.CombineTargets(false);
            }
        }
        
        /// <summary>
        /// Default dispatchers keep their material; Resource entries are left alone, UnityAsset
        /// entries are destroyed, and the index cache is emptied while the identifier list and name
        /// cache stay.
        /// </summary>
        public static void Clear()
        {
            if (defaultMaterialDispatcherDefault != null)
            {
                defaultMaterialDispatcherDefault.Clear();
            }
            if (defaultMaterialDispatcherFloor != null)
            {
                defaultMaterialDispatcherFloor.Clear();
            }
            if (defaultMaterialDispatcherWall != null)
            {
                defaultMaterialDispatcherWall.Clear();
            }
            foreach (MaterialEntry entry in materials.Values) {
                if (entry.sourceType == MaterialDatabase.ObjectSource.Resource) {
                    //NOP
                } else if (entry.sourceType == MaterialDatabase.ObjectSource.UnityAsset) {
                    entry.materialDispatcher.Destroy();
                }
            }
            materials.Clear();
        }

        /// <summary>
        /// Starts a mark-and-sweep: callers unmark what is still used with MarkUndirty, then
        /// ClearDirty removes the rest from the index cache only.
        /// </summary>
        public static void MarkAllDirty()
        {
            foreach (KeyValuePair<int, MaterialEntry> material in materials) {
                material.Value.SetDirty(true);
            }
            
            foreach (KeyValuePair<string, MaterialEntry> material in rMaterials) {
                material.Value.SetDirty(true);
            }
        }

        public static void MarkUndirty(int materialId) {
            if (materials.ContainsKey(materialId)) {
                materials[materialId].SetDirty(false);
            }
        }
        
        public static void MarkUndirty(string materialKey)
        {
            if (rMaterials.ContainsKey(materialKey))
            {
                rMaterials[materialKey].SetDirty(false);
            }
        }

        public static void ClearDirty()
        {
            // Keys are collected first because removing from a dictionary while enumerating it
            // throws.
            List<int> toDestroy = new List<int>();
            foreach (KeyValuePair<int, MaterialEntry> material in materials) {
                if (material.Value.dirty) {
                    if (material.Value.sourceType == MaterialDatabase.ObjectSource.Resource) {
                       //NOP
                    } else if (material.Value.sourceType == MaterialDatabase.ObjectSource.UnityAsset) {
                        material.Value.materialDispatcher.Destroy();
                    }
                    toDestroy.Add(material.Key);
                }
            }
            for (int i = 0; i < toDestroy.Count; ++i) {
                materials.Remove(toDestroy[i]);
            }
        }

    }
}
