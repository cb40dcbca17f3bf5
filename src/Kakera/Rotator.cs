/*
 * Spins its transform every frame at rotationVector degrees per second, scaled by Time.deltaTime
 * so the speed does not depend on frame rate.
 */
using UnityEngine;

namespace Kakera
{
    public class Rotator : MonoBehaviour
    {
        [SerializeField]
        private Vector3 rotationVector;

        private void Update()
        {
            transform.Rotate(rotationVector * Time.deltaTime);
        }
    }
}
