/*
 * Snapshot of a level run, captured at a checkpoint and later handed to GameStateController to
 * rebuild that run after a restart.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheckPointData{

	public int numberOfCharacters;
	public int numberOfCandies;
	public int checkPointID;
	public bool isInversedCheckPoint;
	public List<int> alreadyActivatedCheckPointIDs = new List<int>();
	public List<int> alreadyReleasedCharacterIDs = new List<int>();
	public List<int> switchedLaserTraps = new List<int>();
	public float levelTimeWhenDiscovered;
	public bool videoRestart;
}
