/*
 * Holds the live layout of one stage. Initialize fills empty arrays with defaults; ReadStageInfo
 * then replaces every child with objects built from a saved StageInfo, moves the player and sets
 * the doors, stops and boundary. Initialize must run first, because ReadStageInfo uses the player
 * and the door and stop arrays it prepares.
 */
using UnityEngine;

public class StageGenerator : MonoBehaviour 
{
	public Transform player;
	public StaticProperty[] staticObjects;
	public Vector3[] refreshPos;
	public StageType type;
	
	public GameObject[] doors;
	public GameObject[] stops;
	
	public bool hasBoundary;
	public Vector4 boundary;
	
	public GameObject[] reference;
	
	public void Initialize()
	{
		player = GameObject.FindGameObjectWithTag("Player").transform;
		
		if( staticObjects == null || staticObjects.Length == 0 )
			staticObjects = new StaticProperty[] { new StaticProperty() };
		
		if( refreshPos == null || refreshPos.Length == 0 )
			refreshPos = new Vector3[] { new Vector3(-1, -1, -1) };
			
		if( doors == null || doors.Length == 0 )
		{
			doors = new GameObject[9];
			stops = new GameObject[9];
		}
	}
	
	public void ReadStageInfo( StageInfo si )
	{
		// Children are collected first and destroyed afterwards, because DestroyImmediate removes
		// each one from the transform while it is being enumerated.
		var oldChildren = new System.Collections.Generic.List<GameObject>();
        foreach( Transform child in transform )
            oldChildren.Add(child.gameObject);
 
        foreach( GameObject child in oldChildren )
            GameObject.DestroyImmediate( child );
		
		type = si.type;
		player.transform.position = si.playerPos;
		
		staticObjects = new StaticProperty[si.staticObjects.Count];
		for( int i = 0; i < si.staticObjects.Count; i ++ )
		{
			// Uses the first reference prefab whose name equals the saved name; when nothing
			// matches, the entry stays null.
			for( int j = 0; j < reference.Length; j ++ )
			{
				if( si.staticObjects[i] .prefabName == reference[j].name )
				{
					staticObjects[i] = new StaticProperty();
					GameObject insTemp = Instantiate( reference[j], 
						si.staticObjects[i].position, 
						si.staticObjects[i].rotation ) as GameObject;
					staticObjects[i].tr = insTemp.transform;
					staticObjects[i].tr.parent = transform;
					staticObjects[i].health = si.staticObjects[i].health;
					
					break;
				}
			}
		}
		
		refreshPos = new Vector3[si.refreshPos.Count];
		for( int i = 0; i < si.refreshPos.Count; i ++ )
			refreshPos[i] = si.refreshPos[i];
		
		// Door and stop states are applied by index, so the saved arrays must be no longer than
		// doors and stops.
		for( int i = 0; i < si.doors.Length; i ++ )
			doors[i].SetActiveRecursively( si.doors[i] );
			
		for( int i = 0; i < si.stops.Length; i ++ )
			stops[i].SetActiveRecursively( si.stops[i] );
			
		if( si.boundary != null )
		{
			hasBoundary = true;
			boundary.x = si.boundary[0];
			boundary.y = si.boundary[1];
			boundary.z = si.boundary[2];
			boundary.w = si.boundary[3];
		}
		else
		{
			hasBoundary = false;
		}
	}
}
