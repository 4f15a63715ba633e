/*
 * When enabled, logs the name of a TilemapCollider2D found in the scene. Each 2D collision-stay,
 * trigger-stay and trigger-enter callback writes a fixed debug message.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class collisionChecker : MonoBehaviour
{
    [SerializeField] BoxCollider2D _up;
    [SerializeField] BoxCollider2D _down;
    [SerializeField] BoxCollider2D _left;
    [SerializeField] BoxCollider2D _right;

    private void OnEnable()
    {
        // This expects an active TilemapCollider2D in the loaded scene, since FindObjectOfType
        // returns null otherwise.
        TilemapCollider2D _tilemapCol = FindObjectOfType<TilemapCollider2D>();
        Debug.Log("tilemap detected = " + _tilemapCol.gameObject.name);
    }
    private void OnCollisionStay2D(Collision2D collision)
    {
        Debug.Log("tilemap colliding with RIGHTasdasd");
    }
    private void OnTriggerStay2D(Collider2D collision)
    {
        Debug.Log("tilemap colliding with LEFT");
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        Debug.Log("tilemap colliding with RIGHT");
    }
}
