/*
 * Projects decals onto a skinned character mesh where a viewport point's ray hits the character
 * layer, and shows or hides them per bound transform and side by rewriting vertex alpha. Awake
 * instantiates the decal prefab and builds the mesh and cutter, so it must run before any other
 * call. GenerateDecal adds a projector, rebuilds the decal mesh, appends transparent vertex colors
 * for it and files it under its target transform. AddDecal later makes one hidden decal of a given
 * side opaque, and HideAllDecals makes them all transparent again. At most maxDecals projectors
 * are kept, and the oldest is dropped first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using Edelweiss.DecalSystem;

public class DecalSystem : Singleton<DecalSystem> {
	
	/// <summary>
	/// Links one projector to the side it was generated for and records whether its vertices are
	/// currently opaque.
	/// </summary>
	public class DirectionDecals{
	   public SkinnedDecalProjector decalProjector;
	   public bool 	isVisibled;
	   public SideDecal sideDecal;
	}
	
	public enum SideDecal{
		SD_LEFT,
		SD_RIGHT,
		SD_TOP,
		SD_FRONT,
		SD_BACK
	}
	
	public GameObject decalsPrefab;
	public bool isEnabled; 
	public LayerMask characterMask;
	public int maxDecals = 20;
	
	
	
	/// <summary>
	/// Projectors in creation order; index 0 is the oldest, which GenerateDecal evicts first.
	/// </summary>
	private List<SkinnedDecalProjector>	m_DecalProjectors = new List<SkinnedDecalProjector>();
	
	/// <summary>
	/// Decals grouped by the target transform passed to GenerateDecal, which AddDecal looks up.
	/// </summary>
	private Dictionary<Transform, List<DirectionDecals>> 	m_BoundDecalProjectors 
		= new 	Dictionary<Transform, List<DirectionDecals>>();
	
	private DS_SkinnedDecals	    m_Decals    = null;
	private SkinnedDecalsMesh		m_DecalsMesh = null;
	private SkinnedDecalsMeshCutter m_DecalsMeshCutter = null;
	
	private int						m_UVRectangleIndex = 0;
	private int						m_ColorIndex = 0;
	
	/// <summary>
	/// One color per decal-mesh vertex, appended projector by projector and copied whole to the
	/// rendered mesh after each change; alpha 0 means hidden and 1 means shown.
	/// </summary>
	private List<Color>				m_VertexColors = new List<Color>();
	
	public float					decalProjectorOffset    = 0.5f;
	public Vector3					decalProjectorScale     = new Vector3(0.2f, 2f, 0.2f);
	
	public float					cullingAngle 	= 90f;
	public float					meshOffset 		= 0.001f;
	
	/// <summary>
	/// Steps through the prefab's UV rectangles in turn and wraps to 0; with 4 rectangles the index
	/// goes 0, 1, 2, 3, 0.
	/// </summary>
	private void NextUVRectangleIndex(){
	   m_UVRectangleIndex++;
	   if(m_UVRectangleIndex >= m_Decals.uvRectangles.Length){
		  m_UVRectangleIndex = 0;	//Обошли все cell, начинаем сначала
	   }
	}
	
	void Awake () {

	   GameObject obj 	= Instantiate(decalsPrefab) as GameObject; 
	   m_Decals    		= obj.GetComponentInChildren<DS_SkinnedDecals>(); 
		
		// Without that component the decal mesh and cutter are never created.
		if(m_Decals == null){
            Debug.LogError("The 'decalsPrefab' does not contain a 'DS_SkinnedDecals' instance!"); 
			return;
        }
		
		m_DecalsMesh = new SkinnedDecalsMesh(m_Decals); 
		m_DecalsMeshCutter = new SkinnedDecalsMeshCutter();
		
	}
	
	void Update () {

	}
	
	public void		RemoveAllDecals(){
	   // Empties the projector list from its end, then clears colors and bindings together so all
	   // three stay in step, and rebuilds the meshes once.
	   while(m_DecalProjectors.Count > 0){
		  SkinnedDecalProjector dP = m_DecalProjectors[m_DecalProjectors.Count - 1]; 
		  m_DecalsMesh.RemoveProjector(dP);
		  m_DecalProjectors.RemoveAt(m_DecalProjectors.Count - 1);
	   }
		
		m_VertexColors.Clear();
		m_BoundDecalProjectors.Clear();
	   m_Decals.UpdateSkinnedDecalsMeshes(m_DecalsMesh);
	}
	
	public void GenerateDecal(GameObject root, Transform decalTarget, Vector3 point, SideDecal sideDecal){
		
	   // When the limit is reached, the oldest projector leaves the list, the mesh and every bound
	   // list, and its upper vertex index plus one colors are cut from the front. With maxDecals
	   // 20, the 21st call drops the first decal.
	   if(m_DecalProjectors.Count >= maxDecals){
		  SkinnedDecalProjector dP = m_DecalProjectors[0];
		  m_VertexColors.RemoveRange(0, dP.DecalsMeshUpperVertexIndex + 1);
		  m_DecalProjectors.RemoveAt(0);
		  m_DecalsMesh.RemoveProjector(dP);
		  foreach (List<DirectionDecals> list in m_BoundDecalProjectors.Values){
			 list.RemoveAll(d => d.decalProjector == dP);
		  }
	   }
		
		
	   // point is a viewport position from 0 to 1 on each axis; nothing is made if the ray misses
	   // characterMask.
	   Ray ray 		= Camera.main.ViewportPointToRay(point);
	   RaycastHit hitInfo;
		
	   if(Physics.Raycast(ray, out hitInfo, Mathf.Infinity, characterMask)) {
		  // The projector starts decalProjectorOffset units back along the ray from the hit, so
		  // 0.5 units toward the camera by default.
		  Vector3 position = hitInfo.point - decalProjectorOffset * ray.direction.normalized;  
		  Vector3 up 	   = Camera.main.transform.up;
		  Vector3 forward  = -Camera.main.transform.forward;
		  // The projector's forward runs along the camera's up and its up faces the camera, then
		  // it turns by a random angle about that up axis, giving each decal a random roll.
		  Quaternion rot   = Quaternion.LookRotation(up, forward);
		  Quaternion rot2  = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);
		  rot *= rot2;
			
		  // root itself must carry the SkinnedMeshRenderer; its children are not searched.
		  SkinnedMeshRenderer renderer = root.GetComponent<SkinnedMeshRenderer>();
		  if(renderer != null){
			 Mesh mesh = renderer.sharedMesh;
			 if(mesh != null){
				SkinnedDecalProjector	projector = new SkinnedDecalProjector (position, rot, decalProjectorScale,
																			   cullingAngle, meshOffset, m_UVRectangleIndex, m_UVRectangleIndex);
				   
				m_DecalProjectors.Add(projector);
				m_DecalsMesh.AddProjector(projector);
				
				Matrix4x4 worldToLocalMatrix	= renderer.transform.worldToLocalMatrix;
				Matrix4x4 localToWorldMatrix	= renderer.transform.localToWorldMatrix;
				
				// The character mesh is added in the renderer's local space, then the new
				// projector's geometry is cut and offset before the rendered meshes update.
				m_DecalsMesh.Add(mesh, renderer.bones, renderer.quality, worldToLocalMatrix, localToWorldMatrix);
				m_DecalsMeshCutter.CutDecalsPlanes(m_DecalsMesh);
				m_DecalsMesh.OffsetActiveProjectorVertices();
				
				m_Decals.UpdateSkinnedDecalsMeshes(m_DecalsMesh);
					
				// New decals start fully transparent, one color per vertex in the projector's
				// range; lower 120 and upper 159 give 40 entries.
				Color col = Color.white;
				col.a = 0f;
				
				int count = projector.DecalsMeshUpperVertexIndex - projector.DecalsMeshLowerVertexIndex + 1;
				for (int i = 0; i < count; i++){
					m_VertexColors.Add(col);	
				}
				
				// Only the first decal renderer's shared mesh receives the colors.
				m_Decals.SkinnedDecalsMeshRenderers[0].SkinnedMeshRenderer.sharedMesh.colors = m_VertexColors.ToArray();
				
				List<DirectionDecals> listDecals = null;
				if (!m_BoundDecalProjectors.ContainsKey(decalTarget)){
					listDecals = new List<DirectionDecals>();
					m_BoundDecalProjectors.Add(decalTarget, listDecals);	
				}
				else{
					listDecals = m_BoundDecalProjectors[decalTarget];
				}
				
				DirectionDecals decal = new DirectionDecals();
				decal.decalProjector = projector;
				decal.isVisibled = false;
				decal.sideDecal = sideDecal;
				
				listDecals.Add(decal);
			
				
				// Both indices advance only after a decal is made, so a missed ray uses no
				// rectangle.
				NextUVRectangleIndex();
				NextColorIndex();
			}
	   	  }
	   }
	}
	

	/// <summary>
	/// Sets every bound decal's vertices to alpha 0 and uploads the colors once at the end.
	/// </summary>
	public void HideAllDecals(){
		foreach (List<DirectionDecals> list in m_BoundDecalProjectors.Values){
			foreach (DirectionDecals decal in list){
				int count = decal.decalProjector.DecalsMeshUpperVertexIndex - decal.decalProjector.DecalsMeshLowerVertexIndex + 1;
				
				Color col = Color.white;
				col.a = 0f;
				for (int i = 0; i < count; i++){	
					m_VertexColors[decal.decalProjector.DecalsMeshLowerVertexIndex + i] = col;
				}
				decal.isVisibled = false;		
			}
		}
		
		m_Decals.SkinnedDecalsMeshRenderers[0].SkinnedMeshRenderer.sharedMesh.colors = m_VertexColors.ToArray();
	}
	
	public void AddDecal(GameObject target, Vector3 point, Vector3 direction){

	}
	
	/// <summary>
	/// Shows at most one decal, the first hidden one bound to decalTarget with the matching side;
	/// an unknown target or no hidden match does nothing.
	/// </summary>
	public void AddDecal(Transform decalTarget, SideDecal sideDecal){
		List<DirectionDecals> listDecals = null;
		m_BoundDecalProjectors.TryGetValue(decalTarget, out listDecals);
		if (listDecals != null){
			foreach (DirectionDecals decal in listDecals){	
				if (decal.sideDecal == sideDecal){
					if (!decal.isVisibled){
						Color col = Color.white;
						col.a = 1f;
						
						int count = decal.decalProjector.DecalsMeshUpperVertexIndex - decal.decalProjector.DecalsMeshLowerVertexIndex + 1;
						for (int i = 0; i < count; i++){	
							m_VertexColors[decal.decalProjector.DecalsMeshLowerVertexIndex + i] = col;
						}
				
						m_Decals.SkinnedDecalsMeshRenderers[0].SkinnedMeshRenderer.sharedMesh.colors = m_VertexColors.ToArray();
						decal.isVisibled = true;
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Cycles the color index through 0, 1, 2 and back to 0.
	/// </summary>
	private void NextColorIndex(){
	   m_ColorIndex++;
	   if(m_ColorIndex > 2){
		  m_ColorIndex = 0;	//Обошли все cell, начинаем сначала
	   }
	}
}
