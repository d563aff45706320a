using UnityEngine;
using Zenderia.Planner;

namespace Zenderia
{
    public interface IPlanImageViewModel: IViewModel
    {
        ImageView view { get; }

        bool initialized { get; set; }

        bool isLoaded { get; set; }

        Vector2 originalSize { get; set; }
        Vector3 scale { get; set; }
        Vector3 position { get; set; }
        Vector3 rotation { get; set; }

        Vector3 size { get; set; }
        Vector3 calcSize { get; }

        Vector2 defaultSize { get; set; }

        /* Local position of the center of the image. This attribute is used by Gizmos. */
        Vector3 GetGizmoPosition();

        string imageUrl { get; }
    }

    /// <summary>
    /// Exposes only the view model. IPlanImageViewModel.view returns the concrete ImageView, not
    /// this interface.
    /// </summary>
    public interface IPlanImageView
    {
        IPlanImageViewModel viewModel { get; }
    }
}
