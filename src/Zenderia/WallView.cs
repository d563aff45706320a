using System.Collections.Generic;
using UnityEngine;

namespace Zenderia
{
	/// <summary>
	/// 3D wall: a prism over the wall's four corners up to its height, its left and right faces in the
	/// side materials, with openings cut for the doors and windows on it. A meta wall (no thickness)
	/// is drawn as a low strip along its axis. Vertices are in plan coordinates.
	/// </summary>
	public class WallView : PlanElementView
	{
		const int SUBMESH_LEFT = 0;
		const int SUBMESH_RIGHT = 1;
		const int SUBMESH_OTHER = 2;

		public WallViewModel viewModel { get; private set; }

		ZenderiaMesh rMesh;
		MeshRenderer meshRenderer;
		MeshCollider meshCollider;
		readonly int[] assignedDispatchers = { -1, -1, -1 };

		readonly List<Vector3> vertices = new List<Vector3>();
		readonly List<Vector2> uvs = new List<Vector2>();
		readonly List<int>[] triangles = { new List<int>(), new List<int>(), new List<int>() };
		// The u axis runs along the wall from its left start corner.
		Vector2 origin;
		Vector2 dir;

		public void SetViewModel(WallViewModel viewModel)
		{
			SetViewModelInterface(viewModel);
			this.viewModel = viewModel;
			viewModel.meshChanged += ForceUpdate;
		}

		public override void RequestInspector()
		{
			viewModel.RequestInspector();
		}

		public override bool visible
		{
			set
			{
				_visible = value;
				meshRenderer.enabled = value;
				meshCollider.enabled = value;
			}
		}

		/// <summary>
		/// Adds the mesh components on the first call; a later call only moves the wall under parent.
		/// </summary>
		public void InitMesh(Transform parent)
		{
			if (parent != null)
			{
				transform.SetParent(parent, false);
			}
			if (rMesh != null)
			{
				return;
			}
			gameObject.layer = Layer.StaticStructure;
			gameObject.tag = Tag.StaticStructure;
			rMesh = gameObject.AddComponent<ZenderiaMesh>();
			meshRenderer = GetComponent<MeshRenderer>();
			meshRenderer.sharedMaterials = new Material[triangles.Length];
			meshCollider = gameObject.AddComponent<MeshCollider>();
		}

		protected override void UpdateView()
		{
			ForceUpdate();
			base.UpdateView();
		}

		/// <summary>
		/// Rebuilds materials and mesh from the wall's current data.
		/// </summary>
		public void ForceUpdate()
		{
			int[] dispatchers = {
				GetMaterialDispatcher(viewModel.leftMaterialSourceType, viewModel.leftMaterialCatalogItemId, viewModel.leftMaterialId),
				GetMaterialDispatcher(viewModel.rightMaterialSourceType, viewModel.rightMaterialCatalogItemId, viewModel.rightMaterialId),
				rMesh.GetMaterialDispatcher(MaterialDatabase.MaterialCategory.Wall, default(MaterialIdentifier), -1) };
			for (int i = 0; i < dispatchers.Length; i++)
			{
				if (assignedDispatchers[i] != dispatchers[i])
				{
					assignedDispatchers[i] = dispatchers[i];
					rMesh.materialDispatchers[dispatchers[i]].Assign(meshRenderer, i);
				}
			}
			UpdateMesh();
		}

		int GetMaterialDispatcher(MaterialSourceType sourceType, string catalogItemId, string materialId)
		{
			MaterialIdentifier identifier = MaterialIdentifier.GetMaterialIdentifier(sourceType, catalogItemId, materialId);
			return rMesh.GetMaterialDispatcher(MaterialDatabase.MaterialCategory.Wall, identifier, MaterialDatabase.GetMaterialIndex(identifier));
		}

		void UpdateMesh()
		{
			Mesh mesh = rMesh.mesh;
			mesh.Clear();
			if (!viewModel.isValid)
			{
				return;
			}
			vertices.Clear();
			uvs.Clear();
			foreach (var t in triangles)
			{
				t.Clear();
			}

			bool meta = viewModel.thickness <= 0;
			float height = meta ? Constants.metaWallHeight : viewModel.height;
			Vector2 fromLeft = viewModel.cornerFromLeft, toLeft = viewModel.cornerToLeft;
			Vector2 fromRight = viewModel.cornerFromRight, toRight = viewModel.cornerToRight;
			origin = fromLeft;
			dir = (toLeft - fromLeft).normalized;
			if (meta)
			{
				Vector2 side = new Vector2(-dir.y, dir.x) * (Constants.metaWallThickness / 2);
				fromRight = fromLeft - side;
				toRight = toLeft - side;
				fromLeft += side;
				toLeft += side;
			}
			Vector2 centre = (fromLeft + toLeft + toRight + fromRight) / 4;

			// Openings as (start u, end u, bottom, top), lowest first.
			var openings = new List<Vector4>();
			if (!meta)
			{
				foreach (WallSectionViewModel section in viewModel.GetAttachedWallSections() ?? new WallSectionViewModel[0])
				{
					Vector3 position = section.position, size = section.dimensions;
					float u = Vector2.Dot(new Vector2(position.x, position.z) - origin, dir);
					openings.Add(new Vector4(u - size.x / 2, u + size.x / 2, position.y, Mathf.Min(position.y + size.y, height)));
				}
				openings.Sort((a, b) => a.z.CompareTo(b.z));
			}

			AddSide(SUBMESH_LEFT, fromLeft, toLeft, height, openings, centre);
			AddSide(SUBMESH_RIGHT, fromRight, toRight, height, openings, centre);
			AddStrip(SUBMESH_OTHER, fromLeft, fromRight, 0, height, At((fromLeft + fromRight) / 2 - centre, 0));
			AddStrip(SUBMESH_OTHER, toLeft, toRight, 0, height, At((toLeft + toRight) / 2 - centre, 0));
			AddQuad(SUBMESH_OTHER, At(fromLeft, height), At(toLeft, height), At(toRight, height), At(fromRight, height), Vector3.up);
			// The reveals of each opening: both jambs, sill and lintel.
			Vector3 along = At(dir, 0);
			foreach (Vector4 o in openings)
			{
				Vector2 l0 = OnLine(fromLeft, o.x), l1 = OnLine(fromLeft, o.y), r0 = OnLine(fromRight, o.x), r1 = OnLine(fromRight, o.y);
				AddStrip(SUBMESH_OTHER, l0, r0, o.z, o.w, along);
				AddStrip(SUBMESH_OTHER, l1, r1, o.z, o.w, -along);
				AddQuad(SUBMESH_OTHER, At(l0, o.z), At(l1, o.z), At(r1, o.z), At(r0, o.z), Vector3.up);
				AddQuad(SUBMESH_OTHER, At(l0, o.w), At(l1, o.w), At(r1, o.w), At(r0, o.w), Vector3.down);
			}

			mesh.SetVertices(vertices);
			mesh.SetUVs(0, uvs);
			mesh.subMeshCount = triangles.Length;
			for (int i = 0; i < triangles.Length; i++)
			{
				mesh.SetTriangles(triangles[i].ToArray(), i);
			}
			mesh.RecalculateNormals();
			mesh.RecalculateBounds();
			meshCollider.sharedMesh = mesh;
		}

		/// <summary>
		/// One side face from corner a to corner b, in vertical strips between the opening edges;
		/// each strip leaves out the openings that cover it.
		/// </summary>
		void AddSide(int submesh, Vector2 a, Vector2 b, float height, List<Vector4> openings, Vector2 centre)
		{
			float ua = Vector2.Dot(a - origin, dir), ub = Vector2.Dot(b - origin, dir);
			var cuts = new List<float> { ua, ub };
			foreach (Vector4 o in openings)
			{
				cuts.Add(Mathf.Clamp(o.x, ua, ub));
				cuts.Add(Mathf.Clamp(o.y, ua, ub));
			}
			cuts.Sort();
			Vector3 facing = At((a + b) / 2 - centre, 0);
			for (int i = 1; i < cuts.Count; i++)
			{
				float middle = (cuts[i - 1] + cuts[i]) / 2, bottom = 0;
				Vector2 p0 = OnLine(a, cuts[i - 1]), p1 = OnLine(a, cuts[i]);
				foreach (Vector4 o in openings)
				{
					if (o.x < middle && middle < o.y)
					{
						AddStrip(submesh, p0, p1, bottom, o.z, facing);
						bottom = Mathf.Max(bottom, o.w);
					}
				}
				AddStrip(submesh, p0, p1, bottom, height, facing);
			}
		}

		void AddStrip(int submesh, Vector2 p0, Vector2 p1, float bottom, float top, Vector3 facing)
		{
			if (top > bottom && p0 != p1)
			{
				AddQuad(submesh, At(p0, bottom), At(p0, top), At(p1, top), At(p1, bottom), facing);
			}
		}

		/// <summary>
		/// Adds a quad whose front faces along facing. Uvs are metres: along and across the wall on
		/// flat faces, otherwise along the face and up.
		/// </summary>
		void AddQuad(int submesh, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, Vector3 facing)
		{
			int i = vertices.Count;
			Vector2 across = new Vector2(-dir.y, dir.x);
			bool facesAlong = Mathf.Abs(Vector2.Dot(new Vector2(facing.x, facing.z).normalized, dir)) > 0.5f;
			foreach (Vector3 p in new[] { p0, p1, p2, p3 })
			{
				Vector2 q = new Vector2(p.x, p.z) - origin;
				float u = Vector2.Dot(q, dir), w = Vector2.Dot(q, across);
				vertices.Add(p);
				uvs.Add(facing.y != 0 ? new Vector2(u, w) : new Vector2(facesAlong ? w : u, p.y));
			}
			bool flip = Vector3.Dot(Vector3.Cross(p1 - p0, p2 - p0), facing) < 0;
			triangles[submesh].AddRange(flip ? new[] { i, i + 2, i + 1, i, i + 3, i + 2 } : new[] { i, i + 1, i + 2, i, i + 2, i + 3 });
		}

		/// <summary>
		/// The point at u on the line through linePoint along the wall.
		/// </summary>
		Vector2 OnLine(Vector2 linePoint, float u)
		{
			return linePoint + dir * (u - Vector2.Dot(linePoint - origin, dir));
		}

		static Vector3 At(Vector2 p, float y)
		{
			return new Vector3(p.x, y, p.y);
		}

		public override void OnRemove()
		{
			base.OnRemove();
			Destroy(gameObject);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (viewModel != null)
			{
				viewModel.meshChanged -= ForceUpdate;
			}
		}
	}
}
