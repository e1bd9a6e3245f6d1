/*
 * Moves its object left in world space at 30 units per second, logging on every frame.
 */
using UnityEngine;

public class EventContainerScript : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
        Move();
    }

    void Move()
    {
        Debug.Log("Move");
        this.transform.Translate(Vector3.left * 30.0f * Time.deltaTime, Space.World);
    }

}
