// Stand-in for UnityEngine.LayerMask: a 32-bit layer mask that converts to and from int.
namespace UnityEngine
{
    public struct LayerMask
    {
        int bits;

        public static implicit operator int(LayerMask mask) => mask.bits;
        public static implicit operator LayerMask(int bits) => new LayerMask { bits = bits };
    }
}
