// A plain stand-in of the Edelweiss decal system, written for these scripts.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Edelweiss.DecalSystem
{
	// One decal: where it projects from and its run of vertices in the decals mesh
	public class SkinnedDecalProjector
	{
		public Vector3 Position;
		public Quaternion Rotation;
		public Vector3 Scale;
		public float CullingAngle;
		public float MeshOffset;
		public int UV1RectangleIndex;
		public int UV2RectangleIndex;
		public int DecalsMeshLowerVertexIndex { get; internal set; }
		public int DecalsMeshUpperVertexIndex { get; internal set; }

		public SkinnedDecalProjector(Vector3 position, Quaternion rotation, Vector3 scale, float cullingAngle, float meshOffset, int uv1RectangleIndex, int uv2RectangleIndex)
		{
			Position = position;
			Rotation = rotation;
			Scale = scale;
			CullingAngle = cullingAngle;
			MeshOffset = meshOffset;
			UV1RectangleIndex = uv1RectangleIndex;
			UV2RectangleIndex = uv2RectangleIndex;
		}

		internal int VertexCount => DecalsMeshUpperVertexIndex - DecalsMeshLowerVertexIndex + 1;
	}

	// The decals' vertices, one run per projector in the order they were added
	public class SkinnedDecalsMesh
	{
		public readonly DS_SkinnedDecals Decals;
		public readonly List<SkinnedDecalProjector> Projectors = new List<SkinnedDecalProjector>();
		public readonly List<Vector3> Vertices = new List<Vector3>();

		public SkinnedDecalsMesh(DS_SkinnedDecals decals)
		{
			Decals = decals;
		}

		// the newest projector gets an empty run at the end
		public void AddProjector(SkinnedDecalProjector projector)
		{
			Projectors.Add(projector);
			projector.DecalsMeshLowerVertexIndex = Vertices.Count;
			projector.DecalsMeshUpperVertexIndex = Vertices.Count - 1;
		}

		// takes the projector's run out and moves the later runs down
		public void RemoveProjector(SkinnedDecalProjector projector)
		{
			int i = Projectors.IndexOf(projector);
			if (i < 0)
				return;
			int count = projector.VertexCount;
			Vertices.RemoveRange(projector.DecalsMeshLowerVertexIndex, count);
			Projectors.RemoveAt(i);
			for (; i < Projectors.Count; i++)
			{
				Projectors[i].DecalsMeshLowerVertexIndex -= count;
				Projectors[i].DecalsMeshUpperVertexIndex -= count;
			}
		}

		// no geometry is cut: each mesh the newest projector is added to gives it one quad (4 vertices)
		// across the projector's x/z extent
		public void Add(Mesh mesh, Transform[] bones, SkinQuality quality, Matrix4x4 worldToLocalMatrix, Matrix4x4 localToWorldMatrix)
		{
			if (mesh == null || Projectors.Count == 0)
				return;
			SkinnedDecalProjector p = Projectors[Projectors.Count - 1];
			float x = p.Scale.x * 0.5f, z = p.Scale.z * 0.5f;
			Vertices.Add(p.Position + p.Rotation * new Vector3(-x, 0f, -z));
			Vertices.Add(p.Position + p.Rotation * new Vector3(-x, 0f, z));
			Vertices.Add(p.Position + p.Rotation * new Vector3(x, 0f, z));
			Vertices.Add(p.Position + p.Rotation * new Vector3(x, 0f, -z));
			p.DecalsMeshUpperVertexIndex = Vertices.Count - 1;
		}

		// no normals here to push the vertices along: nothing to do
		public void OffsetActiveProjectorVertices() { }
	}

	public class SkinnedDecalsMeshCutter
	{
		// the quads are not cut: nothing to do
		public void CutDecalsPlanes(SkinnedDecalsMesh decalsMesh) { }
	}

	public class SkinnedDecalsMeshRenderer
	{
		public readonly SkinnedMeshRenderer SkinnedMeshRenderer;

		public SkinnedDecalsMeshRenderer(SkinnedMeshRenderer renderer)
		{
			SkinnedMeshRenderer = renderer;
		}
	}

	// Draws the decals through the first SkinnedMeshRenderer on its object or below it (found on first use)
	public class DS_SkinnedDecals : MonoBehaviour
	{
		public Vector4[] uvRectangles = new Vector4[] { new Vector4(0f, 0f, 1f, 1f) };
		[NonSerialized] private List<SkinnedDecalsMeshRenderer> m_renderers;
		[NonSerialized] private Mesh m_mesh;

		public List<SkinnedDecalsMeshRenderer> SkinnedDecalsMeshRenderers
		{
			get
			{
				if (m_renderers == null)
				{
					m_renderers = new List<SkinnedDecalsMeshRenderer>();
					SkinnedMeshRenderer[] found = GetComponentsInChildren<SkinnedMeshRenderer>(true);
					if (found.Length > 0)
						m_renderers.Add(new SkinnedDecalsMeshRenderer(found[0]));
				}
				return m_renderers;
			}
		}

		// the renderer's mesh (its own, made here) gets the decals' vertices
		public void UpdateSkinnedDecalsMeshes(SkinnedDecalsMesh decalsMesh)
		{
			if (SkinnedDecalsMeshRenderers.Count == 0)
				return;
			if (m_mesh == null)
				m_mesh = new Mesh { name = name + " Mesh" };
			SkinnedMeshRenderer r = SkinnedDecalsMeshRenderers[0].SkinnedMeshRenderer;
			r.sharedMesh = m_mesh;
			m_mesh.vertices = decalsMesh.Vertices.ToArray();
		}
	}
}
