/*
 * Builds and manages the plan's scene containers and the screen-space GUI layers that plan element
 * views attach to. CreatePlanView adds the component to a new GameObject and runs Setup. Setup
 * creates six child transforms under this object. It also instantiates six copies of a CanvasGroup
 * prefab, parents them to the main GUI canvas rather than to this object, and subscribes to the
 * context's isolation events. The visible property and isolation mode switch the scene containers
 * on and off, while editable walks the view model's walls to pass the flag down. OnRemove undoes
 * the subscriptions and destroys the canvas groups explicitly, since they sit outside this
 * object's hierarchy.
 */
using Zenderia;
using UnityEngine;

namespace Zenderia
{
	public class PlanView : ViewBase
	{
		public Transform nodeTree;
		public Transform planObjectsTree;
		public Transform wallTree;
		public Transform floorTree;
		public Transform ceilingTree;
		public Transform imagesTree;

		/// <summary>
		/// Private, so other code reaches it only through nodeGuiTreeTranform and SetNodesActive.
		/// </summary>
		CanvasGroup nodeGuiTree;
		public CanvasGroup floorGuiTree;
		public CanvasGroup measurementGuiTree;
		public CanvasGroup textGuiTree;
		public CanvasGroup measureGuiTree;
		public CanvasGroup imageGuiTree;

		IContext context;


		#region ViewModel
		/// <summary>
		/// Hides the base IViewModel property with the typed one; SetViewModel fills both.
		/// </summary>
		public new PlanViewModel viewModel
		{
			get;
			private set;
		}


		public void SetViewModel(PlanViewModel viewModel)
		{
            // The base call stores the interface and hooks changed and removed before the typed
            // copy is kept.
            SetViewModelInterface(viewModel);
			this.viewModel = viewModel;
		}
		#endregion

		#region public API

		public event UnityEngine.Events.UnityAction<bool> visibilityChanged;

		/// <summary>
		/// Unlike the base, which toggles renderers, this activates or deactivates five containers.
		/// planObjectsTree and the GUI canvas groups are left as they are. Listeners hear the new
		/// value before the containers change, and nothing happens when the value is unchanged.
		/// </summary>
		public override bool visible
		{
			get
			{
				return _visible;
			}
			set
			{
				if (_visible != value)
				{
					_visible = value;

					if(visibilityChanged != null)
                    {
						visibilityChanged(value);
                    }

					nodeTree.gameObject.SetActive(value);
					wallTree.gameObject.SetActive(value);
					floorTree.gameObject.SetActive(value);
					ceilingTree.gameObject.SetActive(value);
					imagesTree.gameObject.SetActive(value);
				}
			}
		}

		

		/// <summary>
		/// Only the setter is overridden, so reading uses the base getter; wall views are updated
		/// only on an actual change, and a view model must already be set.
		/// </summary>
		public override bool editable
		{
			set
			{
				if (_editable != value)
				{
					_editable = value;

					viewModel.WallWalker(EditableWallCheck);
				}
			}
		}

		/// <summary>
		/// Walls without a 2D view are skipped rather than failing.
		/// </summary>
		public void EditableWallCheck(WallViewModel w)
		{
            
			if(w != null && w.view2d != null)
            {
				w.view2d.editable = _editable;
            }
		}

		#endregion



		public static PlanView CreatePlanView(IContext context, Transform parent = null)
		{
			var planViewGo = new GameObject();

			var planView = planViewGo.AddComponent<PlanView>();

			planView.Setup(context, parent);

			return planView;
		}

		void Setup(IContext context, Transform parent)
		{
			if (parent != null)
			{
				gameObject.transform.SetParent(parent, false);
			}

			// Copies the flag straight into the field, bypassing the setter, because no view model
			// exists yet to walk.
			_editable = context.editable;

			nodeTree = CreateChildGameObject("Nodes");
			wallTree = CreateChildGameObject("Walls");
			floorTree = CreateChildGameObject("Floors");
			ceilingTree = CreateChildGameObject("Ceilings");
			planObjectsTree = CreateChildGameObject("PlanObjects");
			imagesTree = CreateChildGameObject("Images");

			// Moves the images container 0.05 units down on Y, so images sit below the other
			// containers.
			imagesTree.localPosition = new Vector3(0, -0.05f, 0);

			Canvas canvas = MainController.guiCanvasConstant;
			// One prefab is loaded; each group below is a separate Instantiate copy placed under
			// the canvas with its local layout kept.
			CanvasGroup guiCanvasGroupReference = Resources.Load<CanvasGroup>("Prefabs/CanvasGroup");

			nodeGuiTree = Instantiate (guiCanvasGroupReference);
			nodeGuiTree.transform.SetParent (canvas.transform, false);

			floorGuiTree = Instantiate(guiCanvasGroupReference);
			floorGuiTree.transform.SetParent(canvas.transform, false);
			// Floor and measurement groups take no input, so clicks pass through them to what lies
			// beneath.
			floorGuiTree.interactable = false;
			floorGuiTree.blocksRaycasts = false;

            measurementGuiTree = Instantiate(guiCanvasGroupReference);
			measurementGuiTree.transform.SetParent(canvas.transform, false);
			measurementGuiTree.interactable = false;
			measurementGuiTree.blocksRaycasts = false;

            textGuiTree = Instantiate(guiCanvasGroupReference);
			textGuiTree.transform.SetParent(canvas.transform, false);

			measureGuiTree = Instantiate(guiCanvasGroupReference);
			measureGuiTree.transform.SetParent(canvas.transform, false);

			imageGuiTree = Instantiate(guiCanvasGroupReference);
			imageGuiTree.transform.SetParent(canvas.transform, false);

			// Kept so OnRemove can unsubscribe from this same context.
			this.context = context;
			context.enterIsolationMode += Context_enterIsolationMode;
			context.exitIsolationMode += Context_exitIsolationMode;
		}

		private void Context_enterIsolationMode(IContext Context, IObjectView isolatedObject)
		{
			ShowActivePlanObjectOnly();
		}

		private void Context_exitIsolationMode(IContext Context, IObjectView isolatedObject)
		{
			ShowAllPlanObjects();
		}

		Transform CreateChildGameObject(string name)
		{
			var go = new GameObject(name);
			go.transform.SetParent(transform, false);
			return go.transform;
		}

		#region isolated object
		/// <summary>
		/// Hides nodes, walls, floors and ceilings; plan objects and images stay active, and
		/// _visible is not changed.
		/// </summary>
		public void ShowActivePlanObjectOnly()
		{
			nodeTree.gameObject.SetActive(false);
			wallTree.gameObject.SetActive(false);
			floorTree.gameObject.SetActive(false);
			ceilingTree.gameObject.SetActive(false);
		}

		/// <summary>
		/// Callback for a walk over plan objects. Every object except the view model's active one
		/// loses visibility, interaction and editing on its 3D view, if one was created, and is
		/// hidden in 2D.
		/// </summary>
		public void ShowActivePlanObjectOnlyCheck(PlanObjectViewModel po)
		{
			if (po != viewModel.activeObject)
			{
				if(po.viewCreated)
                {
					po.viewObject.visible = false;
					po.viewObject.interactive = false;
					po.viewObject.editable = false;
                }

				if(po.view2d != null)
                {
					po.view2d.visible = false;
                }
			}
		}

		/// <summary>
		/// Sets the four containers active without consulting _visible.
		/// </summary>
		public void ShowAllPlanObjects()
		{
			nodeTree.gameObject.SetActive(true);
			wallTree.gameObject.SetActive(true);
			floorTree.gameObject.SetActive(true);
			ceilingTree.gameObject.SetActive(true);
		}
		#endregion

		/// <summary>
		/// Only the text layer's raycast blocking changes; the other layers keep their settings.
		/// </summary>
		public void SetInteractiveForDraftEditMode(bool interactive)
		{
			textGuiTree.blocksRaycasts = interactive;
		}

		/// <summary>
		/// Changes alpha only; the floor layer stays non-interactive from Setup either way.
		/// </summary>
		public void SetFloorVisibility (bool visible)
		{
			if(visible)
				floorGuiTree.alpha = 1.0f;
			else
				floorGuiTree.alpha = 0.0f;
		}

		/// <summary>
		/// Unsubscribes from the context passed to Setup, even when another one is active by now.
		/// </summary>
		public override void OnRemove()
		{
			// context is null when Setup never ran, for example when the component was added
			// without CreatePlanView.
			if (context != null)
			{
				context.enterIsolationMode -= Context_enterIsolationMode;
				context.exitIsolationMode -= Context_exitIsolationMode;
			}

			// The base unhooks the view model and raises removed before the GUI layers are
			// destroyed.
			base.OnRemove();

			// Unity's equality treats a destroyed object as null, so this skips the teardown when
			// the object is already gone.
			if (this != null)
			{
				// Destroy is deferred to the end of the frame; unparenting first takes each layer
				// off the canvas at once.
				nodeGuiTree.transform.SetParent(null);
				Destroy(nodeGuiTree.gameObject);

				floorGuiTree.transform.SetParent(null);
				Destroy(floorGuiTree.gameObject);
				
				measurementGuiTree.transform.SetParent(null);
				Destroy(measurementGuiTree.gameObject);
                
				textGuiTree.transform.SetParent(null);
				Destroy(textGuiTree.gameObject);

				measureGuiTree.transform.SetParent(null);
				Destroy(measureGuiTree.gameObject);

				if (imageGuiTree != null)
				{
					imageGuiTree.transform.SetParent(null);
					Destroy(imageGuiTree.gameObject);
				}

				// Destroying this object also destroys the six child containers created in Setup.
				Destroy(gameObject);
			}
		}

		/// <summary>
		/// A null visible makes alpha follow active; otherwise the two are independent. For
		/// example, active false with visible true leaves nodes shown at alpha 1 but not clickable.
		/// </summary>
		public void SetNodesActive(bool active, bool? visible = null)
		{
			nodeGuiTree.interactable = active;
			nodeGuiTree.blocksRaycasts = active;

			if (visible != null)
				nodeGuiTree.alpha = visible == true ? 1 : 0;
			else
				nodeGuiTree.alpha = active ? 1 : 0;
		}

		/// <summary>
		/// Gives node views a parent on the GUI canvas without exposing the CanvasGroup itself.
		/// </summary>
		public Transform nodeGuiTreeTranform
		{
			get {return nodeGuiTree.transform;} 
		}
	}
}
