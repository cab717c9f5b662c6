using UnityEngine;

// An Obstacle that must be destroyed: the level is won when no Enemy is left.
public class Enemy : Obstacle {
}
