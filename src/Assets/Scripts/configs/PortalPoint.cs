/*
 * At start, tags the waypoint nearest this object as a portal point.
 */
using UnityEngine;


namespace game {
	public class PortalPoint : MonoBehaviour {
		void Start () {
            Point point = CWaypoints.Instance.GetNearPoint(transform.position);
            point.Property = "portal_point";
		}
	}
}
