/*
 * Where a material comes from; it is stored as a byte, and None is 0, the default.
 */
namespace Zenderia {
    public enum MaterialSourceType : byte {
        None = 0,
        CatalogItem = 1,
        Material = 2,
        RgbValue = 3
    }
}
