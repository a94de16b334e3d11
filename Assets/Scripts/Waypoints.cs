/*
 * Holds an ordered set of waypoint objects, finds the one nearest a point, and draws the path as
 * editor gizmos. Both lookups compare squared distances, so no square roots are taken.
 */
using System.Linq;
using UnityEngine;

public class Waypoints : MonoBehaviour {

    
    public GameObject[] Path;

    public WrapMode Wrap;

    public GameObject FindClosest(Vector3 pt)
    {
        return Path.OrderBy(g => (g.transform.position - pt).sqrMagnitude).First();
    }

    public int FindClosestAsIndex(Vector3 pt)
    {
        // Requires at least one entry in Path. On a tie the lower index wins, because only a
        // strictly smaller distance replaces the current best.
        float min_dist = (Path[0].transform.position - pt).sqrMagnitude;
        int min_index = 0;
        
        for (int i = 1; i < Path.Length; i++)
        {
            float new_dist = (Path[i].transform.position - pt).sqrMagnitude;
            if (new_dist < min_dist)
            {
                min_index = i;
                min_dist = new_dist;
            }
        }

        return min_index;
    }

    void OnDrawGizmos()
    {
        if (Path == null)
            return;

        if (Path.Length == 0)
            return;

        Gizmos.color = new Color(0.4f, 0, 0, 0.5f);
        Vector3 size = new Vector3(0.3F, 0.3F, 0.3F);
        Gizmos.DrawCube(Path[0].transform.position, size); 
        int i = 1;
        for (; i < Path.Length; i++)
        {
            Gizmos.DrawCube(Path[i].transform.position, size);
            Gizmos.DrawLine(Path[i-1].transform.position, Path[i].transform.position);
        }

        // After the loop, i equals Path.Length, so this line joins the last waypoint back to the
        // first.
        if (Wrap == WrapMode.Default || Wrap == WrapMode.Loop)
        {
            Gizmos.DrawLine(Path[i-1].transform.position, Path[0].transform.position);
        }
    }

}
