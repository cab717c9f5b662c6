/*
 * Stores one level's best score, star count, world, level number and locked flag.
 */
using UnityEngine;

public class LevelData {
	public int BestScore;
	public int Stars;
	public int World = 1;
	public int Level = 1;
	public bool Locked = true;
}
