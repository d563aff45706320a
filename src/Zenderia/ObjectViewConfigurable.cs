using UnityEngine;
using UnityEngine.Events;
using Zenderia.Configurator;

namespace Zenderia
{
	/// <summary>
	/// The configurable part of an object view: once the object's configuration is loaded it asks the
	/// configurator to construct the object, whose root component then hangs under the object view.
	/// It keeps that component tree as visible and editable as the object.
	/// </summary>
	public class ObjectViewConfigurable : MonoBehaviour
	{
		/// <summary>
		/// Raised when the first construction is done.
		/// </summary>
		public event UnityAction firstConstruction;

		/// <summary>
		/// Raised when the configuration changes or is constructed again after the first construction.
		/// </summary>
		public event UnityAction configurationUpdated;

		public bool firstConstructionEnded { get; private set; }

		public ComponentView rootComponent { get; set; }

		public bool visible
		{
			get { return objectView.visible; }
		}

		public bool editable { get; private set; }

		bool constructionRequested;
		ObjectView objectView;

		public void Init()
		{
			objectView = GetComponent<ObjectView>();
			objectView.visibilityChanged += OnVisibilityChanged;
		}

		/// <summary>
		/// Runs after the object view and its view model are set up, which the configurator's answer
		/// needs.
		/// </summary>
		void Start()
		{
			if (objectView.viewModel.isConfigurationLoaded)
			{
				RequestConstruction();
			}
		}

		public void OnConfigurationLoaded()
		{
			RequestConstruction();
		}

		/// <summary>
		/// The object is constructed once; later changes arrive as configuration and component updates.
		/// </summary>
		void RequestConstruction()
		{
			if (!constructionRequested)
			{
				constructionRequested = true;
				StartCoroutine(ConfiguratorInterface.RequestPlanObjectConstruction(objectView.viewModel.configurationId));
			}
		}

		public void ConstructionDone()
		{
			if (firstConstructionEnded)
			{
				ConfigurationUpdated();
			}
			else
			{
				firstConstructionEnded = true;
				if (firstConstruction != null)
				{
					firstConstruction();
				}
			}
		}

		public void ConfigurationUpdated()
		{
			if (configurationUpdated != null)
			{
				configurationUpdated();
			}
		}

		public void SetEditable(bool editable)
		{
			this.editable = editable;
			if (rootComponent != null)
			{
				rootComponent.EnableInteractionOnChildren(editable);
			}
		}

		void OnVisibilityChanged(bool visible)
		{
			if (rootComponent != null)
			{
				rootComponent.visible = visible;
			}
		}
	}
}
