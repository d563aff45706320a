/*
 * Names the scene's layer indices as constants and turns them into single-bit LayerMask values.
 * GetMask builds each mask by shifting 1 left by the layer index. The Common Masks properties call
 * GetMask, or Invert, on every read and do not cache a value.
 */
namespace Zenderia
{
    /// <summary>
    /// Layers in Scene.
    /// </summary>
    public class Layer
    {
        #region Layer ID
        /// <summary>
        /// Undefined lies outside the 0 to 31 range that GetMask accepts, so asking for its mask
        /// logs an error and yields an empty mask.
        /// </summary>
        public const int Undefined      = -1;
        /// <summary>
        /// Indices 0, 1, 2, 4 and 5 match Unity's built-in layers. The other indices refer to user
        /// layers whose names are set in the project's layer settings.
        /// </summary>
        public const int Default        =  0;
        public const int TransparentFx  =  1;
        public const int IgnoreRaycast  =  2;
        public const int Water          =  4;
        public const int UI             =  5;
        /// <summary>
        /// Plan sits at 8, the first index after Unity's reserved built-in layers 0 to 7.
        /// </summary>
        public const int Plan           =  8;
        
        public const int Lights                 =  9;
        public const int LowQualityLights       = 10;
        public const int Floor                  = 11;
        public const int Furniture              = 12;
        public const int WallSection            = 13;
        public const int StaticStructure        = 14;
        public const int FurnitureIsolation     = 15;
        public const int Gizmo                  = 16;
        public const int FurnitureHierarchy     = 17;
        public const int Separator              = 18;
        public const int FurniturePreIsolation  = 19;
        public const int FurnitureFX            = 20;
        public const int FurnitureSecondary     = 21;
        public const int Invisible              = 22;

        /// <summary>
        /// LightingManager.InitLightProbe limits the probe camera to this layer through
        /// CubemapMask.
        /// </summary>
        public const int Cubemap        = 30;
        public const int Background     = 31;
        #endregion
        
        /// <summary>
        /// Get the mask for the given layer ID.
        /// </summary>
        /// <param name="id">Layer ID.</param>
        public static UnityEngine.LayerMask GetMask(int id)
        {
            // Valid IDs run from Default (0) to Background (31), the 32 bits of a LayerMask. Any
            // other ID logs an error and returns 0, a mask that matches no layer. Example: Floor
            // (11) gives 1 << 11 = 0x800 = 2048.
            if(id < Default || id > Background) { UnityEngine.Debug.LogError("Invalid Layer ID!"); return 0; }

            // Otherwise single, input ID:
            return 1 << id;
        }

        /// <summary>
        /// Inverts a given mask.
        /// </summary>
        public static UnityEngine.LayerMask Invert(UnityEngine.LayerMask mask)
        {
            // All 32 bits are flipped. Example: InvertedFloorMask is ~0x800 = 0xFFFFF7FF, every
            // layer except Floor.
            return ~mask;
        }

        #region Common Masks
        public static UnityEngine.LayerMask DefaultMask         { get { return GetMask(Default);                } }
        public static UnityEngine.LayerMask UIMask              { get { return GetMask(UI);                     } }
        public static UnityEngine.LayerMask FloorMask           { get { return GetMask(Floor);                  } }
        public static UnityEngine.LayerMask InvertedFloorMask   { get { return Invert(GetMask(Floor));          } }
        public static UnityEngine.LayerMask FurnitureMask       { get { return GetMask(Furniture);              } }
        public static UnityEngine.LayerMask StaticStructureMask { get { return GetMask(StaticStructure);        } }
        public static UnityEngine.LayerMask FurnitureIsolationMask      { get { return GetMask(FurnitureIsolation);     } }
        public static UnityEngine.LayerMask FurniturePreIsolationMask   { get { return GetMask(FurniturePreIsolation);  } }
        public static UnityEngine.LayerMask GizmoMask           { get { return GetMask(Gizmo);                  } }
        public static UnityEngine.LayerMask FurnitureHierarchyMask      { get { return GetMask(FurnitureHierarchy);     } }
        public static UnityEngine.LayerMask FurnitureFXMask     { get { return GetMask(FurnitureFX);            } }
        public static UnityEngine.LayerMask FurnitureSecondaryMask      { get { return GetMask(FurnitureSecondary);     } }
        public static UnityEngine.LayerMask CubemapMask         { get { return GetMask(Cubemap);                } }
        public static UnityEngine.LayerMask BackgroundMask      { get { return GetMask(Background);             } }
        public static UnityEngine.LayerMask PlanMask            { get { return GetMask(Plan);                   } }
        public static UnityEngine.LayerMask WallSectionMask     { get { return GetMask(WallSection);            } }
        /// <summary>
        /// Combines Furniture (12), FurnitureIsolation (15) and FurniturePreIsolation (19) into
        /// 0x1000 | 0x8000 | 0x80000 = 0x89000, so one query covers all three layers.
        /// </summary>
        public static UnityEngine.LayerMask CombinedFurnitureMask       { get { return GetMask(Furniture) | GetMask(FurnitureIsolation) | GetMask(FurniturePreIsolation); } }
        #endregion
    }
}
