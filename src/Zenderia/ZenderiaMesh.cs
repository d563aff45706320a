/*
 * Base component for generated meshes: it owns one Mesh on its MeshFilter and maps material
 * identifiers to a per-object list of shared dispatchers. GetMaterialDispatcher hands out
 * positions in that list in order of first request, and callers use those positions as submesh
 * material indices. Awake creates the mesh only when none was assigned, and Reset empties the mesh
 * and all three lookup structures together so positions start again from 0. Subclasses supply
 * InitMesh, UpdateMesh and CreateMesh.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenderia
{
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    public class ZenderiaMesh : MonoBehaviour
    {
        public MeshIngredients mi;
        public Mesh mesh;
        MeshFilter meshFilter;
        
        // Ordering of materialDispatchers is important -> The i-th element corresponds to the i-th material index of the mesh.
        public List<MaterialDispatcher> materialDispatchers = new List<MaterialDispatcher>();
        /// <summary>
        /// Maps a database material index to a position in materialDispatchers.
        /// </summary>
        public Dictionary<int, int> materialDict = new Dictionary<int, int>();
        /// <summary>
        /// Maps a category, cast to int, to the position of that category's default dispatcher.
        /// </summary>
        public Dictionary<int, int> defaultMaterialDict = new Dictionary<int, int>();

        void Awake()
        {
            // Keeps a mesh that was assigned before Awake.
            if (mesh == null)
            {
                Init();
            }
        }

        public void Init()
        {
            mesh = new Mesh();
            Reset();
        }

        public void Reset()
        {
            mesh.Clear();
            meshFilter = gameObject.GetComponent<MeshFilter>();
            // The filter then renders this same mesh object, so later changes to mesh show
            // directly.
            meshFilter.mesh = mesh;
            materialDict.Clear();
            defaultMaterialDict.Clear();
            materialDispatchers.Clear();
        }

        public virtual void InitMesh() { }
        public virtual void UpdateMesh() { }
        public virtual void CreateMesh() { }

        /*
         * Returns the index of a MaterialDispatcher
         * If required, it creates new MaterialDispatcher with given category as default Material.
         * */
        public int GetMaterialDispatcher(MaterialDatabase.MaterialCategory category, MaterialIdentifier materialIdentifier, int materialIndex)
        {
            // A negative index, such as -1 from GetMaterialIndex for an empty id, means the
            // category default; each category is added at most once per object.
            if (materialIndex < 0)
            {
                // Returns a dispatcher for the default material of the given category
                int dispatcher;
                if (defaultMaterialDict.ContainsKey((int)category))
                {
                    dispatcher = defaultMaterialDict[(int)category];
                }
                else
                {
                    materialDispatchers.Add(MaterialDatabase.GetDefaultMaterialDispatcher(category));
                    dispatcher = materialDispatchers.Count - 1;
                    defaultMaterialDict.Add((int)category, dispatcher);
                }
                return dispatcher;
            }
            
            // Each database index is added once; a different category passed later is ignored for
            // it.
            if (materialDict.ContainsKey(materialIndex))
            {
                return materialDict[materialIndex];
            }
            
            MaterialDispatcher materialDispatcher = null;

            // For RgbValue the list gets a null entry, which still takes a position.
            switch (materialIdentifier.sourceType)
            {
                case MaterialSourceType.CatalogItem:
                    materialDispatcher = MaterialDatabase.GetMaterial(materialIndex, category);
                    break;
                case MaterialSourceType.Material:
                    materialDispatcher = MaterialDatabase.GetMaterial(materialIdentifier.id);
                    break;
                case MaterialSourceType.RgbValue:
                    Debug.LogWarning("GetMaterialIndex for RgbValues is not supported in the current version");
                    break;
                default:
                    materialDispatcher = MaterialDatabase.GetMaterial(materialIndex, category);
                    break;
            }
            
            materialDispatchers.Add(materialDispatcher);
            
            // Positions grow from 0 in order of first request, mixing default and identified
            // materials.
            int index = materialDispatchers.Count - 1;
            materialDict.Add(materialIndex, index);
            return index;
        }
    }
}
