using UnityEngine;

// Add it to an object containing a mesh filter
public class XSkidmarks : MonoBehaviour {

	public int maxMarks = 1024;		// Max amount of marks
	public float markWidth = 0.275f;		// Width of each skidmark
	public float groundOffset = 0.02f;		// Vertical offset, as we don't use decals.
	public float minDistance = 0.1f;		// Minimal distance between to marks
	
	private int indexShift;
	private int numMarks;	// Current amount of marks
	private markSection[] skidmarks;	// Array of 'markSection'
	private bool updated;	// Has an update been made?

	/// <summary>
	/// Vertices are stored in world space, so the object is kept at the origin.
	/// </summary>
	void Start()
	{
		if ( transform.position != Vector3.zero ) {
			transform.position = Vector3.zero;
		}
	}

	// Initiliaze
	void Awake ()
	{
		// Create the 'markSection' objects
		skidmarks = new markSection[maxMarks];
		for (int i=0; i<maxMarks; i++)
		{
			skidmarks[i] = new markSection();
		}
		
		// If there is no mesh, make one.
		if (GetComponent<MeshFilter>().mesh == null)
		{
			GetComponent<MeshFilter>().mesh = new Mesh();
		}
	}
	
	// Add a new skidmark
	// Returns new end index
	public int AddSkidMark ( Vector3 pos ,   Vector3 normal ,   float intensity ,   int lastIndex )
	{
		// Intensity is clamped to 1; a negative value adds no mark and returns -1 to break the
		// chain.
		if (intensity > 1)
		{
			intensity = 1;
		}
		else if (intensity < 0)
		{
			return -1;
		}
		
		// Ring buffer: mark number n lives in slot n % maxMarks, overwriting the oldest once full.
		markSection currentSection = skidmarks [numMarks % maxMarks];
		currentSection.pos = pos + normal * groundOffset;
		currentSection.normal = normal;
		currentSection.intensity = intensity;
		currentSection.lastIndex = lastIndex;
		
		// If we actually have another mark
		if (lastIndex != -1)
		{
			markSection lastSection = skidmarks[lastIndex % maxMarks];
			
			Vector3 dir = (currentSection.pos - lastSection.pos);
			// The side direction is perpendicular to both the travel step and the surface normal;
			// the two sides are half markWidth from the centre.
			Vector3 newDir = Vector3.Cross (dir, normal).normalized;
			
			currentSection.posl = currentSection.pos + newDir * markWidth * 0.5f;
			currentSection.posr = currentSection.pos - newDir * markWidth * 0.5f;
			
			currentSection.tangent = new Vector4 (newDir.x, newDir.y, newDir.z, 1);
			
			// The first mark of a chain had no direction, so it borrows this one's sides, placed
			// at this mark's position.
			if (lastSection.lastIndex == -1)
			{
				lastSection.tangent = currentSection.tangent;
				
				lastSection.posl = currentSection.pos + newDir * markWidth * 0.5f;
				lastSection.posr = currentSection.pos - newDir * markWidth * 0.5f;
			}
		}
		
		numMarks ++;
		updated = true;
		
		// Return the new end index
		return numMarks - 1;
	}

	
	// Update mesh on each frame
	void LateUpdate()
	{
		// The mesh is rebuilt only in frames where a mark was added.
		if ( updated == false ) {
			return;	
		}
		
		updated = false;
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		mesh.Clear();

		// How many marks do we actually draw?
		int marksToDraw = 0;
		int i;
		
		// First pass counts quads so the arrays are sized exactly; each linked mark makes one quad
		// with its predecessor.
		for (i=0; i<numMarks && i<maxMarks; i++)
		{
			if ( skidmarks[i].lastIndex != -1 ) {
				// A predecessor number at or below numMarks - maxMarks has been overwritten, e.g.
				// with 1024 slots and 1500 marks only predecessors above 476 still exist.
				if ( (skidmarks[i].lastIndex > (numMarks - maxMarks)) )
				{
					// This mark is visible
					marksToDraw++;
				}	
			}		
		}
		
		// Create each vertex of each visible mark
		Vector3[] vertices = new Vector3[marksToDraw * 4];			// 4 vertices per section
		Vector3[] normals = new Vector3[marksToDraw * 4];
		Vector4[] tangents = new Vector4[marksToDraw * 4];
		Color[] colors = new Color[marksToDraw * 4];
		Vector2[] uvs = new Vector2[marksToDraw * 4];
		int[] triangles = new int[marksToDraw * 6];					// 2 Triangles per section, which need 3 vertices each

		marksToDraw = 0;
		for (i=0; i<numMarks && i<maxMarks; i++)
		{
			if ( skidmarks[i].lastIndex == -1 ) {
				continue;
			}
			
			// Skip marks that are no longer visible
			if ( (skidmarks[i].lastIndex <= numMarks - maxMarks) )
			{
				continue;
			}
			
			markSection lastSection = skidmarks[i];
			markSection currentSection = skidmarks[lastSection.lastIndex % maxMarks];
			
			vertices[marksToDraw * 4]			= currentSection.posl;
			vertices[marksToDraw * 4 + 1]		= currentSection.posr;
			vertices[marksToDraw * 4 + 2]		= lastSection.posl;
			vertices[marksToDraw * 4 + 3]		= lastSection.posr;
			
			normals[marksToDraw * 4]			= currentSection.normal;
			normals[marksToDraw * 4 + 1]		= currentSection.normal;
			normals[marksToDraw * 4 + 2]		= lastSection.normal;
			normals[marksToDraw * 4 + 3]		= lastSection.normal;
			
			tangents[marksToDraw * 4]			= currentSection.tangent;
			tangents[marksToDraw * 4 + 1]		= currentSection.tangent;
			tangents[marksToDraw * 4 + 2]		= lastSection.tangent;
			tangents[marksToDraw * 4 + 3]		= lastSection.tangent;
			
			colors[marksToDraw * 4]				= new Color (0, 0, 0, currentSection.intensity);
			colors[marksToDraw * 4 + 1]			= new Color (0, 0, 0, currentSection.intensity);
			colors[marksToDraw * 4 + 2]			= new Color (0, 0, 0, lastSection.intensity);
			colors[marksToDraw * 4 + 3]			= new Color (0, 0, 0, lastSection.intensity);
			
			uvs[marksToDraw * 4]				= new Vector2 (0, 0);
			uvs[marksToDraw * 4 + 1]			= new Vector2 (1, 0);
			uvs[marksToDraw * 4 + 2]			= new Vector2 (0, 1);
			uvs[marksToDraw * 4 + 3]			= new Vector2 (1, 1);
			
			// Winding order 0,2,1 and 2,3,1 sets which face points up.
			triangles[marksToDraw * 6]			= marksToDraw * 4;
			triangles[marksToDraw * 6 + 2]		= marksToDraw * 4 + 1;
			triangles[marksToDraw * 6 + 1]		= marksToDraw * 4 + 2;
			triangles[marksToDraw * 6 + 3]		= marksToDraw * 4 + 2;
			triangles[marksToDraw * 6 + 5]		= marksToDraw * 4 + 1;
			triangles[marksToDraw * 6 + 4]		= marksToDraw * 4 + 3;
			
			marksToDraw ++;
		}// end for
		
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.tangents = tangents;
		mesh.triangles = triangles;
		mesh.colors = colors;
		mesh.uv = uvs;
	}//End function
	
	
	// Contains information about each 'mark'
	private class markSection
	{
		public Vector3 pos = Vector3.zero;
		public Vector3 normal = Vector3.zero;
		public Vector4 tangent = Vector4.zero;
		public Vector3 posl = Vector3.zero;
		public Vector3 posr = Vector3.zero;
		public float intensity = 0;
		/// <summary>
		/// -1 starts a new chain; otherwise it is the running mark number of the previous section.
		/// </summary>
		public int lastIndex = 0;
	}
}
