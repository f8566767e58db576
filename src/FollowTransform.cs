/*
 * Copies the target's world position each frame, leaving rotation unchanged.
 */
using UnityEngine;

public class FollowTransform : MonoBehaviour
{
    [SerializeField] private Transform _targetToFollow;
    
    void Update()
    {
        transform.position = _targetToFollow.position;
    }
}
