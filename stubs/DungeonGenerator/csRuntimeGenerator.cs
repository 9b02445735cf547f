// Stand-in for the runtime dungeon generator (outside code, not rebuilt): it builds no rooms and
// counts the generations asked for.
using UnityEngine;

public class csRuntimeGenerator : MonoBehaviour
{
    public int generated;
    public void GenerateRuntimeDungeon() { generated++; }
}
