using UnityEngine;

/// <summary>
/// Extension methods for Vectors.
/// </summary>
public static class VectorExtension {
    /// <summary>
    /// Model units are millimetres and view units are metres, so 1.5 view units become 1500 model
    /// units.
    /// </summary>
    public const float VIEW_TO_MODEL_FACTOR = 1000.0f;
    public const float MODEL_TO_VIEW_FACTOR = 1f / 1000f;

    /// <summary>
    /// Positions View to model.
    /// </summary>
    /// <param name="position">Position.</param>
    public static void PositionViewToModel(this ref Vector2 position) {
        position.x = position.x * VIEW_TO_MODEL_FACTOR;
        position.y = position.y * VIEW_TO_MODEL_FACTOR;
    }

    /// <summary>
    /// Positions Model to view.
    /// </summary>
    /// <param name="position">Position.</param>
    public static void PositionModelToView(ref Vector2 position) {
        position.x = position.x * MODEL_TO_VIEW_FACTOR;
        position.y = position.y * MODEL_TO_VIEW_FACTOR;
    }

    /// <summary>
    /// Positions Model to view.
    /// </summary>
    /// <returns>The model to view.</returns>
    /// <param name="source">Source.</param>
    public static Vector2 PositionModelToView(this Vector2 source) {
        return new Vector2(source.x * MODEL_TO_VIEW_FACTOR, source.y * MODEL_TO_VIEW_FACTOR);
    }

    /// <summary>
    /// Sets the 2D model position from a 2D view position.
    /// </summary>
    /// <param name="modelPosition">Model position.</param>
    /// <param name="viewPosition">View position.</param>
    public static void SetModelFromViewPosition(ref Vector2 modelPosition, ref Vector2 viewPosition) {
        modelPosition.x = viewPosition.x * VIEW_TO_MODEL_FACTOR;
        modelPosition.y = viewPosition.y * VIEW_TO_MODEL_FACTOR;
    }

    /// <summary>
    /// Positions View to model.
    /// </summary>
    /// <param name="position">Position.</param>
    public static void PositionViewToModel(ref Vector3 position) {
        // The 3D conversions also swap y and z. tmp keeps the old y before it is overwritten, e.g.
        // view (1,2,3) becomes model (1000,3000,2000).
        position.x = position.x * VIEW_TO_MODEL_FACTOR;
        float tmp = position.y;
        position.y = position.z * VIEW_TO_MODEL_FACTOR;
        position.z = tmp * VIEW_TO_MODEL_FACTOR;
    }

    /// <summary>
    /// Positions View to model.
    /// </summary>
    /// <returns>The view to model.</returns>
    /// <param name="position">Position.</param>
    public static Vector3 PositionViewToModel(this Vector3 position) {
        // Returns a new vector and leaves the argument unchanged, unlike the ref overload.
        return new Vector3(position.x * VIEW_TO_MODEL_FACTOR, position.z * VIEW_TO_MODEL_FACTOR, position.y * VIEW_TO_MODEL_FACTOR);
    }

    /// <summary>
    /// Positions the model to view.
    /// </summary>
    /// <param name="position">Position.</param>
    public static void PositionModelToView(ref Vector3 position) {
        position.x = position.x * MODEL_TO_VIEW_FACTOR;
        float tmp = position.y;
        position.y = position.z * MODEL_TO_VIEW_FACTOR;
        position.z = tmp * MODEL_TO_VIEW_FACTOR;
    }

    /// <summary>
    /// Converts euler angels from model to view space
    /// </summary>
    public static void EulerAnglesModelToView(this ref Vector3 modelEulerAngles) {
        // Converts radians to degrees, negates every axis and swaps y with z: model (a,b,c)
        // becomes (-a°,-c°,-b°). This differs from ZenderiaEulerModelToView.
        modelEulerAngles.x *= -Mathf.Rad2Deg;
        float tmp = modelEulerAngles.y * -Mathf.Rad2Deg;
        modelEulerAngles.y = modelEulerAngles.z * -Mathf.Rad2Deg;
        modelEulerAngles.z = tmp;
    }

    /// <summary>
    /// Converts position from zenderia model to zenderia view space.
    /// </summary>
    /// <param name="position">vector3 position of a point in zenderia model space</param>
    /// <returns>vector3</returns>
    public static Vector3 ZenderiaPositionModelToView(this ref Vector3 position) {
        // Gives the same result as PositionModelToView(Vector3). The ref argument is read but
        // never modified.
        return new Vector3(position.x * MODEL_TO_VIEW_FACTOR, position.z * MODEL_TO_VIEW_FACTOR,
            position.y * MODEL_TO_VIEW_FACTOR);
    }

    public static Vector3 PositionModelToView(this Vector3 position) {
        return new Vector3(position.x * MODEL_TO_VIEW_FACTOR, position.z * MODEL_TO_VIEW_FACTOR, position.y * MODEL_TO_VIEW_FACTOR);
    }

    /// <summary>
    /// Dimensions the model to view.
    /// </summary>
    /// <param name="dimensions">Dimensions.</param>
    public static void DimensionModelToView(this ref Vector2 dimensions) {
        dimensions.x = dimensions.x * MODEL_TO_VIEW_FACTOR;
        dimensions.y = dimensions.y * MODEL_TO_VIEW_FACTOR;
    }

    /// <summary>
    /// Dimensions the view to model.
    /// </summary>
    /// <param name="dimensions">Dimensions.</param>
    public static void DimensionViewToModel(this ref Vector2 dimensions) {
        dimensions.x = dimensions.x * VIEW_TO_MODEL_FACTOR;
        dimensions.y = dimensions.y * VIEW_TO_MODEL_FACTOR;
    }

    /// <summary>
    /// Dimensions the model to view.
    /// </summary>
    /// <param name="dimensions">Dimensions.</param>
    public static void DimensionModelToView(this ref Vector3 dimensions) {
        dimensions.x = dimensions.x * MODEL_TO_VIEW_FACTOR;
        float tmp = dimensions.y;
        dimensions.y = dimensions.z * MODEL_TO_VIEW_FACTOR;
        dimensions.z = tmp * MODEL_TO_VIEW_FACTOR;
    }

    /// <summary>
    /// Dimensions the view to model.
    /// </summary>
    /// <param name="dimensions">Dimensions.</param>
    public static void DimensionViewToModel(this ref Vector3 dimensions) {
        dimensions.x = dimensions.x * VIEW_TO_MODEL_FACTOR;
        float tmp = dimensions.y;
        dimensions.y = dimensions.z * VIEW_TO_MODEL_FACTOR;
        dimensions.z = tmp * VIEW_TO_MODEL_FACTOR;
    }

    /// <summary>
    /// Converts points from one space to another and switches over axis.
    /// </summary>
    public static Vector3 ZenderiaEulerViewToModel(this ref Vector3 viewEulerAngles) {
        // Only the axes move; the unit is kept. (10,20,30) becomes (10,-30,20).
        return new Vector3(viewEulerAngles.x, -viewEulerAngles.z, viewEulerAngles.y);
    }

    /// <summary>
    /// Takes radians and returns degrees: model (a,b,c) becomes (a°,c°,-b°). Only y is negated,
    /// unlike EulerAnglesModelToView.
    /// </summary>
    public static Vector3 ZenderiaEulerModelToView(this ref Vector3 modelEulerAngles) {
        return new Vector3(modelEulerAngles.x * Mathf.Rad2Deg, modelEulerAngles.z * Mathf.Rad2Deg, 
            -modelEulerAngles.y * Mathf.Rad2Deg);
    }

    /// <summary>
    /// Test if points are close to each other.
    /// </summary>
    /// <returns><c>true</c>, if to was closed, <c>false</c> otherwise.</returns>
    /// <param name="a">This Vector2.</param>
    /// <param name="b">The other Vector2.</param>
    public static bool CloseTo(this Vector2 a, Vector2 b) {
        // A squared-length threshold of 1e-8 means the points are within 0.0001 units of each
        // other.
        return (a - b).SqrMagnitude() < 0.00000001f;
    }

    public static string ToScriptString(this Vector2 vector) {
        // Produces C# source text, e.g. (1.5,2) becomes new Vector2(1.5f,2f).
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, "new Vector2({0}f,{1}f)", vector.x, vector.y);
    }

    public static string ToScriptString(this Vector3 vector) {
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, "new Vector3({0}f,{1}f,{2}f)", vector.x, vector.y, vector.z);
    }
}
