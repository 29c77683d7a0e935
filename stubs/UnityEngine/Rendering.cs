// Stand-in for the Unity engine's renderer side: Camera (orthographic, screen to world),
// SpriteRenderer and Material only keep their values; nothing is drawn.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        float UnitsPerPixel
        {
            get { return orthographicSize * 2f / Screen.height; }
        }

        /// <summary>
        /// Unlike Unity, which puts the result position.z units in front of the camera, this stub
        /// returns position.z as the world z and ignores rotation.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return new Vector3(
                transform.position.x + (position.x - Screen.width / 2f) * UnitsPerPixel,
                transform.position.y + (position.y - Screen.height / 2f) * UnitsPerPixel,
                position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return new Vector3(
                Screen.width / 2f + (position.x - transform.position.x) / UnitsPerPixel,
                Screen.height / 2f + (position.y - transform.position.y) / UnitsPerPixel,
                position.z);
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class SpriteRenderer : Behaviour
    {
        public Color color = Color.white;
        public Material sharedMaterial = new Material();
    }
}
