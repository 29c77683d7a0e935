// Stand-in for the Unity engine's 2D physics and touch input: Physics2D.Raycast finds the active
// BoxCollider2D under a point, in the layer mask; Input holds the touches the start gives for one
// frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        internal bool Contains(Vector2 point)
        {
            Vector3 center = transform.position;
            float halfWidth = Math.Abs(transform.localScale.x) / 2f;
            float halfHeight = Math.Abs(transform.localScale.y) / 2f;
            return Math.Abs(point.x - center.x) <= halfWidth && Math.Abs(point.y - center.y) <= halfHeight;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { value = value };
        }
    }

    public static class Physics2D
    {
        /// <summary>
        /// Only the zero-direction case the game uses: the collider under the origin.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            BoxCollider2D hit = EngineLoop.objects
                .Where(o => o.activeInHierarchy && (layerMask & (1 << o.layer)) != 0)
                .SelectMany(o => o.components.OfType<BoxCollider2D>())
                .FirstOrDefault(c => c.enabled && c.Contains(origin));
            return new RaycastHit2D { collider = hit };
        }
    }

    public enum TouchPhase
    {
        Began
    }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static readonly List<Touch> touches = new List<Touch>();

        public static int touchCount
        {
            get { return touches.Count; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        /// <summary>
        /// A touch for the next frame, as the screen would report it.
        /// </summary>
        public static void AddTouch(Touch touch)
        {
            touches.Add(touch);
        }
    }
}
