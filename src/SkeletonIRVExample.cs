/*
 * Reports internet as present unless Application says it is not reachable.
 */
using UnityEngine;

public class SkeletonIRVExample : MonoBehaviour
{
    public static bool HasInternet()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }
}
