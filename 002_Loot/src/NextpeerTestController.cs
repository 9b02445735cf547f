using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using Melmera.VikingCrewTools.VisualFx;
using Melmera.Promo;

/// <summary>
/// This component has no members, so attaching it adds no behaviour.
/// </summary>
public class NextpeerTestController : MonoBehaviour
{

}
