/*
 * Component that stores an index and a role type on its GameObject.
 */
using UnityEngine;

public class RoleItemData : MonoBehaviour 
{
	public int index;
	public RoleTypes RoleType;
}
