/*
 * Holds one current material and pushes it to every renderer slot registered with it, so many
 * meshes can share a material that arrives later. A catalog lookup delivers an asset URL through
 * OnCatalogItemLoaded, which starts an asset loader with this object as its listener. The loader's
 * OnDone copies the loaded material, applies the saved texture scale and dispatches the copy to
 * all targets. Assign registers a slot and fills it at once if a material is already present.
 * CombineTargets merges the registered meshes into one renderer, hides the originals and leaves
 * that combined renderer as the only target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rapi;
using Material = UnityEngine.Material;

public class MaterialDispatcher: ICatalogItemRequester, DownLord.ILoadingListener<Material>
{
    /// <summary>
    /// Current material: it starts as the constructor's value, is replaced by loaded copies and
    /// dispatched materials, and is set to null by OnLoaderDestroy and Destroy.
    /// </summary>
    private Material _material;
    /// <summary>
    /// Renderer slots that receive each dispatched material; the same renderer and slot can be
    /// added twice, and CombineTargets replaces the whole list.
    /// </summary>
    private List<MaterialTarget> targets = new List<MaterialTarget>();
    /// <summary>
    /// Layer given to the object that CombineTargets creates.
    /// </summary>
    private int combineLayer;
    /// <summary>
    /// Stays one-by-one until a catalog item supplies its scale, and is applied only in OnDone.
    /// </summary>
    Vector2 textureScale = Vector2.one;
    
    public MaterialDispatcher(Material initialMaterial, int combineLayer = Zenderia.Layer.Default)
    {
        _material = initialMaterial;
        this.combineLayer = combineLayer;
    }

    public Material material
    {
        get
        {
            return _material;
        }
    }
    
    #region ILoadingListener implementation
    public void OnProgressUpdate (float progress)
    {
        //NOP
    }

    /// <summary>
    /// Untyped callback form; it casts the result and forwards it to the Material overload.
    /// </summary>
    public void OnDone(UnityEngine.Object result)
    {
        OnDone((Material) result);
    }

    public void OnDone(Material result)
    {
        // Works on a copy, so setting the texture scale does not change the loaded asset itself.
        _material = UnityEngine.Object.Instantiate(result);
        material.mainTextureScale = textureScale;

        // DispatchMaterial stores the copy again and sets it on each registered slot.
        DispatchMaterial(_material);
    }

    public void OnLoaderDestroy ()
    {
        // Destroys the current material; while _material is null, Assign registers slots without
        // filling them until a later dispatch.
        UnityEngine.Object.Destroy(_material);
        _material = null;
    }

    public void OnError ()
    {
    }
      
#endregion
      
#region  ICatalogItemRequester implementation
    public void OnCatalogItemLoaded(CatalogItem catalogObject)
    {
        string materialUrl = catalogObject.assetUrl;
        // The loader is not stored; it reports back only through this object's listener methods.
        new DownLord.MainAssetLoader<Material>(materialUrl, this);
        // Saved here and read in OnDone, when the loaded material is copied.
        textureScale = catalogObject.textureScale;
    }

    public void OnCatalogItemLoadError()
    {
    }
#endregion

    /// <summary>
    /// Registers the slot even when no material is present yet, so a later DispatchMaterial fills
    /// it; the return value is the current material and can be null.
    /// </summary>
    public Material Assign(Renderer renderer, int slot = 0)
    {
        MaterialTarget target = new MaterialTarget(renderer, slot);
        targets.Add(target);

        if (_material != null)
        {
            // Renderer.materials gives an array to edit, which must be assigned back for the
            // change to take effect; slot must lie inside that array.
            Material[] materials = renderer.materials;
            materials[slot] = _material;
            renderer.materials = materials;
        }

        return _material;
    }

    public void DispatchMaterial(Material newMaterial)
    {
        _material = newMaterial;
        foreach(MaterialTarget target in targets)
        {
            target.SetMaterial(newMaterial);
        }
    }

    /// <summary>
    /// Each live target contributes the submesh at its index, baked in world space, and the
    /// combined object is parented to the first live target's parent.
    /// </summary>
    public void CombineTargets(bool addWallFader = false)
    {
        //NOTE: This is still experimental combine that might or might not be removed
        //NOTE: This could be more optimal if all targets with same materia would be combined into one object, and if no target vertex limit would be enforced
        List<CombineInstance> combine = new List<CombineInstance>();
        Transform firstTransform = null;
        
        for (int i = 0; i < targets.Count; i++) {
            MaterialTarget target = targets[i];
            // Targets whose renderer was destroyed are skipped here and in the hiding pass below.
            if (target.renderer == null) {
                continue;
            }
            
            CombineInstance ci = new CombineInstance();
            MeshFilter filter = target.renderer.GetComponent<MeshFilter>();
            ci.mesh = filter.sharedMesh;
            ci.subMeshIndex = target.index;
            // Vertices end up in world coordinates; the new object is created at the origin, and
            // assigning its parent keeps that world placement.
            ci.transform = target.renderer.transform.localToWorldMatrix;
            combine.Add(ci);

            if (firstTransform == null) {
                //NOTE: this works only if all selected geometries have same parent transform
                firstTransform = target.renderer.transform.parent;
            }
        }
        
        if (combine.Count > 0) {
            GameObject combinedObject = new GameObject();
            combinedObject.transform.parent = firstTransform;
            
            MeshFilter combinedMeshFilter = combinedObject.AddComponent<MeshFilter>();
            MeshRenderer combinedMeshRenderer = combinedObject.AddComponent<MeshRenderer>();
            
            CombineInstance[] combineInstances = combine.ToArray();
            Mesh combinedMesh = new Mesh();
            combinedMesh.CombineMeshes(combineInstances);
            // Passing true frees the CPU-side copy, so the combined mesh can no longer be read or
            // combined again from script.
            combinedMesh.UploadMeshData(true);
            combinedMeshFilter.sharedMesh = combinedMesh;
            // One material for the whole merged mesh; the slot indices only chose which submesh
            // was taken.
            combinedMeshRenderer.sharedMaterial = _material;
            
            //Zenderia floors/walls have double-sided faces, this is only purpose of the use of WallFader for everything
            if (addWallFader) {
                combinedObject.AddComponent<WallFader>();
            }

            for (int i = 0; i < targets.Count; i++) {
                MaterialTarget target = targets[i];
                if (target.renderer != null) {
                    target.renderer.enabled = false;
                    target.renderer.tag = Zenderia.Tag.OriginalRenderer;
                }
            }
            
            combinedMeshRenderer.gameObject.layer = combineLayer;
            // The combined mesh on the StaticStructure layer, which the Wall category uses, is also
            // tagged StaticStructure.
            if (combineLayer == Zenderia.Layer.StaticStructure)
            {
                combinedMeshRenderer.gameObject.tag = Zenderia.Tag.StaticStructure;
            }

            // From here on, dispatches reach only the combined renderer.
            targets.Clear();
            MaterialTarget combinedTarget = new MaterialTarget(combinedMeshRenderer);
            targets.Add(combinedTarget);
            
            //dispose of the original meshes to free up memory (they are no longer rendered)
            for (int i = 0; i < combineInstances.Length; i++)
            {
                // Each destroyed mesh is the sharedMesh of a source filter, so any other object
                // using that same mesh loses it as well.
                UnityEngine.Object.Destroy(combineInstances[i].mesh);
                combineInstances[i].mesh = null;
            }
        } else {
            // With no live renderers, the dead targets are simply dropped.
            targets.Clear();
        }
    }

    public void MarkDownloadDirty(bool dirty)
    {
    }

    /// <summary>
    /// Drops the material reference without destroying the material object, and forgets every
    /// target.
    /// </summary>
    public void Destroy() {
        _material = null;
        targets.Clear();
    }

    /// <summary>
    /// Forgets the targets but keeps the current material.
    /// </summary>
    public void Clear() {
        targets.Clear();
    }

    /// <summary>
    /// Runs on garbage collection and only clears managed references.
    /// </summary>
    ~MaterialDispatcher()
    {
        Destroy();
    }
}
