/*
 * Serializable pair of an attack wolf prefab and its start position.
 */
using UnityEngine;

[System.Serializable]
public class WolfAttackDetail
{
	public GameObject attackWolfPrefab;

	public Vector3 wolfStartPosition;
}
