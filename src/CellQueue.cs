using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A class to store members and functions related to a Cell Queue for the Road.
/// </summary>
[System.Serializable]
public class CellQueue
{
	/// <summary>
	/// Created empty with the object, so items can be queued before init runs.
	/// </summary>
	public List<RoadCreationQueueItem> _creationQueue = new List<RoadCreationQueueItem>();
	public List<RoadCell> _roadCells;
	public RoadCell _lastCreatedCell;
	public RoadThemeSubSet _currentSubset;
	public int _createdCellsSinceLastCorner = 0; //Used to determine whether to create a random cell or determined cell.
	
	//Used to determine if this is the first tile being created.
	public bool isFirstCell; 
	
	/// <summary>
	/// Very important to know if the last L was left or right...
	/// </summary>
	public bool isLeftLastL; 
	
	/// <summary>
	/// A counter to know how many Left/Right have we created.
	/// </summary>
	public int sameLCount = 0; 
	
	/// <summary>
	/// stores the current accumulated meter of this queue.
	/// </summary>
	public float currentMeter = 0.0f; //Just used to display current meter of this queue.
	
	/// <summary>
	/// Initialize the queue with N amount of RoadCells.
	/// </summary>
	public void init(int size)
	{
		
		// Replaces any earlier list, dropping cells from a previous init; capacity equals size, so
		// the filling loop never reallocates.
		_roadCells = new List<RoadCell>(size);
		for(int i = 0; i < size; i ++)
			_roadCells.Add(new RoadCell());
			
	}
}
