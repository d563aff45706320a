namespace Zenderia
{
    /// <summary>
    /// Which material a plan element shows. Equal identifiers (the default struct equality compares
    /// both fields) share one material index.
    /// </summary>
    public struct MaterialIdentifier
    {
        public MaterialSourceType sourceType;
        public string id;

        /// <summary>
        /// A catalog item material is identified by its catalog item id, any other by its material
        /// id.
        /// </summary>
        public static MaterialIdentifier GetMaterialIdentifier(MaterialSourceType sourceType, string catalogItemId, string combinedId)
        {
            return new MaterialIdentifier { sourceType = sourceType, id = sourceType == MaterialSourceType.CatalogItem ? catalogItemId : combinedId };
        }
    }
}
