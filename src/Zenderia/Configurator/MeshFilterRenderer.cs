/*
 * Holds a MeshFilter together with its MeshRenderer as one value; with no access modifier it is
 * internal to the assembly.
 */
namespace Zenderia.Configurator
{
    /** @since 23.0 **/
    struct MeshFilterRenderer
    {
        public UnityEngine.MeshFilter meshFilter;
        public UnityEngine.MeshRenderer meshRenderer;
    };
}
