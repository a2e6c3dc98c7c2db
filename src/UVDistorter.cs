/*
 * Makes a mesh shimmer. Each vertex independently picks a new random UV and position offset around
 * its original values every 0.5 to 1 seconds. Every frame, all UVs and vertices ease toward those
 * targets and are written back to the mesh.
 */
using UnityEngine;

public class UVDistorter: MonoBehaviour {
	Mesh mesh;
	
	Vector2[] uvs;
	Vector2[] originalUvs;
	Vector2[] targetUvs;
	
	Vector3[] vertices;
	Vector3[] originalVertices;
	Vector3[] targetVertices;
	
	public float noise = 0.01f;
	public float vertexNoise = 0.2f;
	public float motionLerp = 0.5f;
	
	public float updateIntervalMin = 0.5f;
	public float updateIntervalMax = 1.0f;
	
	float[] nextUpdateTime;
	
	// Use this for initialization
	void Start () {		
		mesh = GetComponent<MeshFilter>().mesh;
	    // Each read of mesh.uv and mesh.vertices returns a separate array, so the current,
	    // original and target sets do not alias.
	    originalUvs = mesh.uv;
	    uvs = mesh.uv;
		targetUvs = mesh.uv;
	
		vertices = mesh.vertices;
		originalVertices = mesh.vertices;
		targetVertices = mesh.vertices;
			
		nextUpdateTime = new float[mesh.vertexCount];
		for(int i=0; i<mesh.vertexCount; i++) {
			nextUpdateTime[i] = 0.0f;
		}
	}
	
	// Update is called once per frame
	void Update () {		
		int num = vertices.Length;
		float time = Time.time;
		
		for(int i=0; i<num; i++) {
			
			if( time >= nextUpdateTime[i] ) {				
				targetUvs[i] = originalUvs[i] + Random.insideUnitCircle * noise;
				targetVertices[i] = originalVertices[i] + Random.insideUnitSphere * vertexNoise;
				nextUpdateTime[i] = time + Random.Range(updateIntervalMin, updateIntervalMax);
			}
		}
		
		
		for(int i=0; i<num; i++) {
			// UVs are indexed with the vertex count, so the mesh needs one UV per vertex; with a
			// factor of 0.5 and a 0.02 second frame, each frame closes 1% of the gap.
			uvs[i] = Vector2.Lerp(uvs[i], targetUvs[i], motionLerp * Time.deltaTime);
		}
		
		for(int i=0; i<num; i++) {
			vertices[i] = Vector3.Lerp(vertices[i], targetVertices[i], motionLerp * Time.deltaTime);
		}

		
		mesh.uv = uvs;
		mesh.vertices = vertices;
	}
}
