/*
 * Empty MonoBehaviour component that adds no state or behaviour.
 */
using UnityEngine;
using Loot;


public class EquipDrawMP : MonoBehaviour {


}
