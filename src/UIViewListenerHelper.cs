/*
 * A component whose Start and Update methods run nothing.
 */
using UnityEngine;

public class UIViewListenerHelper : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
