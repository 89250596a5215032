/*
 * Holds the track's ordered path nodes and car starting points, reached through a static instance
 * set in Awake. Helpers append new node or starting-point objects under child roots that are
 * created when first needed. Query helpers find the nearest node, step around the closed loop in
 * the configured direction, and project a point onto a path segment. A Spline on the same object
 * supplies position, orientation and closest-point lookups; its length is cached in Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class XRoadSystem : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so only the most recently woken road system is reachable this way.
	/// </summary>
	public	static	XRoadSystem	instance;

	public	Transform[]	pathNodes;
	public	Transform[]	startingPoints;
	public	bool	antiClockwise;

	public	MeshRenderer	lowestRoad;
	public	Bounds	lowestBounds;

	private	Transform	pathRoot;
	private	Transform	startingPointRoot;
	private	Spline		roadSpline;
	/// <summary>
	/// Stays -1 until Start runs, so the length getters return -1 if they are called earlier.
	/// </summary>
	private	float		splineLength = -1;
	private	float		halfSplineLength = -1;


	private	void	Awake () {
		instance = this;
		roadSpline = transform.GetComponent<Spline>();

		if ( lowestRoad != null ) {
			lowestBounds = lowestRoad.bounds;
		}
	}
	/// <summary>
	/// Disabling the component afterwards does not stop other scripts from calling its public
	/// methods.
	/// </summary>
	private void Start(){
		splineLength = roadSpline.Length;
		halfSplineLength = splineLength * 0.5f;
		this.enabled = false;
	}

	

	/// <summary>
	/// Grows the array by one on each call and names the object by its new index, so the third node
	/// added becomes "PathNode 2".
	/// </summary>
	public	GameObject	AddPathNode(Vector3 position){
		if ( pathRoot == null ) {
			AddPathRoot();
		}
		
		if ( pathNodes == null ) {
			pathNodes = new Transform[1];	
		}else {
			System.Array.Resize(ref pathNodes,pathNodes.Length+1);	
		}
		
		GameObject obj = new GameObject( "PathNode " + (pathNodes.Length -1) );
		obj.AddComponent<XRoadPathNode>();

		pathNodes [pathNodes.Length - 1] = obj.transform;
		obj.transform.parent = pathRoot;
		obj.transform.position = position;

		return	obj;
	}

	
	private	void	AddPathRoot(){
		GameObject obj = new GameObject( "Path" );
		
		obj.transform.parent = this.transform;
		obj.transform.localPosition = Vector3.zero;
		pathRoot = obj.transform;
	}

	private	void	AddRegionRoot() {
		GameObject obj = new GameObject ("Region");
		obj.transform.parent = this.transform;
		obj.transform.localPosition = Vector3.zero;
	}

	
	private	void	AddStartingPointRoot(){

		GameObject obj = new GameObject( "StartingPoint" );
		
		obj.transform.parent = this.transform;
		obj.transform.localPosition = Vector3.zero;
		startingPointRoot = obj.transform;
	}

	/// <summary>
	/// Compares squared distances and skips nodes whose height differs by maxY or more, 3 by
	/// default. It returns -1 when the array is empty or no node qualifies.
	/// </summary>
	public	int	GetNearestPathNode ( Vector3 pos , float maxY= 3) {
		float minDis = float.MaxValue;
		int result = -1;
		float dis= 0;
		Vector3 diff;
			float heightDis =0;
		for ( int i = 0 ; i < pathNodes.Length ; i ++ ) {
			
			diff = pathNodes[i].position - pos;
			heightDis =Mathf.Abs (diff.y);
			dis = diff.sqrMagnitude;
			
			if ( dis < minDis && heightDis < maxY ) {
				minDis = dis;
				result = i;
			}
		}

		return	result;	
	}
	
	/// <summary>
	/// Unlike GetNearestPathNode, this has no height filter. minDis comes back as a squared
	/// distance, and stays float.MaxValue with a result of -1 for an empty array.
	/// </summary>
	public	int	GetNearestPathNodeDis ( Vector3 pos , out float minDis) {
		minDis	= float.MaxValue;
		int	result	= -1;
		
		for ( int i = 0 ; i < pathNodes.Length ; i ++ ) {
			
			Vector3 diff = pathNodes[i].position - pos;
			
			float	dis = diff.sqrMagnitude;
			
			if ( dis < minDis ) {
				minDis = dis;
				result = i;
			}
		}
		
		return	result;	
	}
	/// <summary>
	/// Wraps around the loop: with 5 nodes, clockwise 4 goes to 0 and anticlockwise 0 goes to 4.
	/// Assigning to index changes only the local copy.
	/// </summary>
	public	int	GetNextIndex	(int index) {
		if ( antiClockwise ) {
			if ( index == 0 ) {
				return	pathNodes.Length - 1;
			}else {
				return index = index - 1 ;	
			}
		}else {
			if ( index + 1 == pathNodes.Length ) {
				return	0;
			}else {
				return index = index + 1 ;	
			}
		}
		
	}
	
	/// <summary>
	/// Steps the opposite way to GetNextIndex, so Prev(Next(i)) is i for any valid index.
	/// </summary>
	public	int	GetPrevIndex(int	index) {
		if ( antiClockwise ) {
			if ( index + 1  == pathNodes.Length ) {
				return	0;
			}else {
				return index = index + 1 ;	
			}
		}else {
			if ( index == 0 ) {
				return	pathNodes.Length - 1;
			}else {
				return index = index - 1 ;
			}
		}
		
	}

	/// <summary>
	/// The vector is not normalized; its length is the distance to the next node.
	/// </summary>
	public	Vector3	GetPathNodeDirection(int index){
		int nextIndex = GetNextIndex(index);
		Vector3 currentNodePos = pathNodes[index].position;
		Vector3 nextNodePos = pathNodes[nextIndex].position;

		return nextNodePos - currentNodePos;
	}
	
	/// <summary>
	/// Projects pt onto the line from the previous node through the target node. For example,
	/// previous at the origin, target at (10,0,0) and pt at (3,4,0) give an angle of 53.13°, and
	/// 5·cos gives 3, so the result is (3,0,0).
	/// </summary>
	public	Vector3 GetNearestPointOnPath(int targetNodeIndex, Vector3 pt){
		int prevNodeIndex = GetPrevIndex( targetNodeIndex );
		Vector3 prevNodePos = pathNodes[ prevNodeIndex ].position;
		Vector3 prevToPt = pt - prevNodePos;
		Vector3 prevToTarget = pathNodes[ targetNodeIndex ].position - prevNodePos;
		float angle = Vector3.Angle( prevToPt , prevToTarget );
		// The length times the cosine of the angle is the scalar projection. It is not clamped, so
		// the result can lie before the previous node or past the target.
		float btwPrevAndNext = prevToPt.magnitude * Mathf.Cos(angle * Mathf.Deg2Rad);

		return prevNodePos + prevToTarget.normalized * btwPrevAndNext; 

	}
	
	
	/// <summary>
	/// Works like AddPathNode, but each point gets an icon handle instead of a path node component.
	/// </summary>
	public	GameObject	AddStartingPoint(Vector3 position){
		if ( startingPointRoot == null ) {
			AddStartingPointRoot();
		}
		
		if ( startingPoints == null ) {
			startingPoints = new Transform[1];	
		}else {
			System.Array.Resize(ref startingPoints,startingPoints.Length+1);	
		}
		
		GameObject obj = new GameObject( "StartingPoint " + (startingPoints.Length -1) );
		
		XNodeHandle	handle = obj.AddComponent<XNodeHandle>();
		handle.displayMode	=	XNodeHandle.Display.Icon;
		handle.iconName		= "ConfigIcon.png";
			
		startingPoints [startingPoints.Length - 1] = obj.transform;
		obj.transform.parent = startingPointRoot;
		obj.transform.position = position;
		
		return	obj;
	}//end func
	
	//remove=null
	public	void	Normalize() {
		// Drops null entries, such as destroyed points, and keeps the order of the rest; a null or
		// empty array is left as it is.
		if ( startingPoints == null || startingPoints.Length == 0 ) {
			return;	
		}
		
		List<Transform>	list = new List<Transform>(startingPoints.Length);
		
		for ( int i = 0 ; i < startingPoints.Length ; i++ ) {
			if ( startingPoints [i] != null ) {
				list.Add ( startingPoints[i] );	
			}
		}//end for
		
		
		startingPoints = list.ToArray();

	}//end func

	public	float	getPassedTimeOnSpline(Vector3 pos) {
		// Returns the Spline's closest-point parameter for pos, which the two getters below take
		// as passedTime.
		return	roadSpline.GetClosestPointParam( pos, 2, 0, 1 , 0.03f );
	}

	public	Quaternion	getRotationOnSpline(float passedTime) {
		return	roadSpline.GetOrientationOnSpline( passedTime );
	}

	public	Vector3	getPositionOnSpline(float passedTime) {
		return	roadSpline.GetPositionOnSpline(passedTime);
	}
	
	public	float	getSplineLength() {
		return	splineLength;	
	}
	public	float	getHalfSplineLength() {
		return	halfSplineLength;
	}
}
