/*
 * Builds one canvas for tenant skin images, rendered by a dedicated camera, and fills three named
 * image elements on it from given paths. SetTenantSkinElements first makes sure the canvas exists.
 * For each path, it then either starts an ImageAsset load whose completion event calls back here,
 * or hides the matching element. Each callback unsubscribes itself. On success it shows its
 * element, sets the sprite and sizes it from the image dimensions scaled by
 * MainController.guiScale. The canvas field is the state shared between creation and the
 * callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zenderia
{
    public class TenantSkinElements : MonoBehaviour
    {
        /// <summary>
        /// Created by CreateSkinCanvas and kept afterwards; the callbacks treat null as nothing to
        /// update.
        /// </summary>
        private Canvas tenantSkinCanvas;

        private void CreateSkinCanvas()
        {
            // Guarded on exists, but MainCamera.Instance is read unguarded below when the canvas
            // is first created.
            if(MainCamera.exists) MainCamera.Instance.ActivatePlanBackgroundCamera(true);
            // Only the first call instantiates the prefab; later calls reuse the same canvas.
            if (tenantSkinCanvas == null)
            {
                tenantSkinCanvas = Object.Instantiate(Resources.Load<Canvas>("Prefabs/TenantSkinCanvas"));
                tenantSkinCanvas.worldCamera = MainCamera.Instance.tenantSkinCamera;
                // Puts the canvas plane 1 unit in front of worldCamera when it renders in
                // screen-space-camera mode.
                tenantSkinCanvas.planeDistance = 1.0f;
            }
        }

        public void SetTenantSkinElements(string tenantSkinLogoPath, string tenantSkinNotePath, string tenantSkinZenderiaLogoPath)
        {
            // Canvas must exist before loading, since the load callbacks look up its SkinLogo,
            // SkinNote and SkinZenderiaLogo objects by name.
            CreateSkinCanvas();
            if (!string.IsNullOrEmpty(tenantSkinLogoPath))
            {
                // Each image gets its own ImageAsset, so the three loads and their callbacks are
                // independent of one another.
                ImageAsset tenantSkinLogoAsset = new ImageAsset();
                tenantSkinLogoAsset.onImageLoaded += TenantSkinLogoLoadComplete;
                tenantSkinLogoAsset.Load(tenantSkinLogoPath, true);
            }
            else
            {
                // An empty path hides the element until a later path loads it.
                GameObject skinLogo = GameObject.Find("SkinLogo");
                // GameObject.Find only returns active objects, so an element that is already
                // hidden is simply left alone.
                if (skinLogo != null) skinLogo.gameObject.SetActive(false);
            }

            if (!string.IsNullOrEmpty(tenantSkinNotePath))
            {
                ImageAsset tenantSkinNoteAsset = new ImageAsset();
                tenantSkinNoteAsset.onImageLoaded += TenantSkinNoteLoadComplete;
                tenantSkinNoteAsset.Load(tenantSkinNotePath, true);
            }
            else
            {
                GameObject skinNote = GameObject.Find("SkinNote");
                if (skinNote != null) skinNote.gameObject.SetActive(false);
            }

            if (!string.IsNullOrEmpty(tenantSkinZenderiaLogoPath))
            {
                ImageAsset tenantSkinZenderiaLogoAsset = new ImageAsset();
                tenantSkinZenderiaLogoAsset.onImageLoaded += TenantSkinZenderiaLogoLoadComplete;
                tenantSkinZenderiaLogoAsset.Load(tenantSkinZenderiaLogoPath, true);
            }
            else
            {
                GameObject skinZenderiaLogo = GameObject.Find("SkinZenderiaLogo");
                if (skinZenderiaLogo != null) skinZenderiaLogo.gameObject.SetActive(false);
            }

        }

        public void TenantSkinLogoLoadComplete(ImageAsset asset, bool success)
        {
            // Removing the handler first means a later event from the same asset does not run it
            // again.
            asset.onImageLoaded -= TenantSkinLogoLoadComplete;
            if (success)
            {
                // On a failed load nothing is changed, so any earlier sprite and size remain.
                // Found through the canvas, as an element hidden by an empty path is inactive.
                Transform skinLogo = tenantSkinCanvas == null ? null : tenantSkinCanvas.transform.Find("SkinLogo");
                if (skinLogo != null)
                {
                    skinLogo.gameObject.SetActive(true);
                    // With guiScale 2, scaleFactor is 1, so a 200x80 image gets size 200x80 at
                    // offset (120, -20); with guiScale 1 it becomes 100x40 at (60, -10).
                    float scaleFactor = 0.5f * MainController.guiScale;
                    skinLogo.GetComponent<Image>().sprite = asset.loadedSprite;
                    (skinLogo.transform as RectTransform).sizeDelta = asset.dimensions * scaleFactor;
                    (skinLogo.transform as RectTransform).anchoredPosition = new Vector3(120.0f * scaleFactor, -20.0f * scaleFactor, 0);
                }
            }
        }

        public void TenantSkinNoteLoadComplete(ImageAsset asset, bool success)
        {
            asset.onImageLoaded -= TenantSkinNoteLoadComplete;
            if (success)
            {
                Transform skinNote = tenantSkinCanvas == null ? null : tenantSkinCanvas.transform.Find("SkinNote");
                if (skinNote != null)
                {
                    skinNote.gameObject.SetActive(true);
                    // The note is sized at the full guiScale, unlike the logo's half scale, and
                    // keeps its prefab position.
                    skinNote.GetComponent<Image>().sprite = asset.loadedSprite;
                    (skinNote.transform as RectTransform).sizeDelta = asset.dimensions * MainController.guiScale;
                }
            }
        }

        public void TenantSkinZenderiaLogoLoadComplete(ImageAsset asset, bool success)
        {
            asset.onImageLoaded -= TenantSkinZenderiaLogoLoadComplete;
            if (success)
            {
                Transform skinZenderiaLogo = tenantSkinCanvas == null ? null : tenantSkinCanvas.transform.Find("SkinZenderiaLogo");
                if (skinZenderiaLogo != null)
                {
                    skinZenderiaLogo.gameObject.SetActive(true);
                    // Sized at 0.4 times guiScale: a 300x100 image with guiScale 1 becomes 120x40.
                    skinZenderiaLogo.GetComponent<Image>().sprite = asset.loadedSprite;
                    (skinZenderiaLogo.transform as RectTransform).sizeDelta = asset.dimensions * 0.4f * MainController.guiScale;
                }
            }
        }
    }
}
