using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A class to store each Queue item for the RoadController.
/// </summary>
[System.Serializable]
public class RoadCreationQueueItem
{
	/// <summary>
	/// Serializable, so Unity shows these fields in the Inspector and keeps values set there.
	/// </summary>
	public RoadCell.cellType type; //The Type of the cell
	public int quantity; //The number of this type to create
	public bool enableZScale; //Does it allow ZScaling?
	
	/// <summary>
	/// Default Constructor.
	/// </summary>
	public RoadCreationQueueItem() 
	{
		
		
		
	}
	
	/// <summary>
	/// Constructor that takes the 3 public members that needs to be created.
	/// </summary>
	public RoadCreationQueueItem(RoadCell.cellType _cellType, int _quantity, bool _enableZScale)
	{
		
		// Stores the values as given; a zero or negative quantity is not rejected here, so the
		// queue consumer decides what it means.
		this.type = _cellType;
		this.quantity = _quantity;
		this.enableZScale = _enableZScale;
	}
}
