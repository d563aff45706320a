/*
 * Pairs a component view with its preview copy and turns dock pairs for the preview into snap
 * hints. Only pairs whose parent id resolves to a known view are used. Each one is moved into
 * world space in place and handed to SnapManager together with this preview.
 */
using UnityEngine;

namespace Zenderia
{
    namespace Configurator
    {
        public class PreviewComponent
        {
            public ComponentView originalComponent;
            public ComponentView previewComponent;

            public PreviewComponent(ComponentView original, ComponentView preview)
            {
                originalComponent = original;
                previewComponent = preview;
            }

            public void SetDockPairsToPoint(DockPairToPoint[] dockPairs, Matrix4x4 localToWorld)
            {
                for (int i = 0; i < dockPairs.Length; i++)
                {
                    ComponentView parentComponentView;
                    if (ConfiguratorInterface.TryGetComponentView(dockPairs[i].parentId,
                        out parentComponentView))
                    {
                        // Calling the method on the array element mutates the caller's array, so
                        // passing the same array twice transforms those entries twice.
                        dockPairs[i].ApplyMatrix(localToWorld);
                        SnapManager.CreateSnapPointHint(parentComponentView, dockPairs[i], this);
                    }
                }
            }

            public void SetDockPairsToLine(DockPairToLine[] dockPairs, Matrix4x4 localToWorld)
            {
                for (int i = 0; i < dockPairs.Length; i++)
                {
                    ComponentView parentComponentView;
                    if (ConfiguratorInterface.TryGetComponentView(dockPairs[i].parentId,
                        out parentComponentView))
                    {
                        dockPairs[i].ApplyMatrix(localToWorld);
                        SnapManager.CreateSnapLineHint(parentComponentView, dockPairs[i], this);
                    }
                }
            }
        }
    }

}
