// Stand-in for Unity's UI, event, pointer and navigation modules (UnityEngine.UI, .Events, .EventSystems, .AI).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private readonly List<Action> _listeners = new List<Action>();

        public void AddListener(Action call) => _listeners.Add(call);

        public void Invoke() => _listeners.ForEach(l => l());
    }

    public class UnityEvent<T>
    {
        private readonly List<Action<T>> _listeners = new List<Action<T>>();

        public void AddListener(Action<T> call) => _listeners.Add(call);

        public void Invoke(T value) => _listeners.ForEach(l => l(value));
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color;
    }

    public class RawImage : MonoBehaviour
    {
        public bool raycastTarget;
        public Material material;
    }

    public class Button : MonoBehaviour
    {
        public Image image;
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : MonoBehaviour
    {
        /// <summary>
        /// Setting isOn fires nothing here, unlike Unity's Toggle, whose isOn setter invokes
        /// onValueChanged.
        /// </summary>
        public bool isOn;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
    }
}

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
    }

    /// <summary>
    /// The ground is the plane y = 0.
    /// </summary>
    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = new Vector3(sourcePosition.x, 0, sourcePosition.z) };
            return Math.Abs(sourcePosition.y) <= maxDistance;
        }
    }

    /// <summary>
    /// Walks straight toward its destination at its speed each frame.
    /// </summary>
    public class NavMeshAgent : MonoBehaviour
    {
        public float speed = 3.5f;
        private Vector3? _destination;

        public Vector3 destination
        {
            get => _destination ?? transform.position;
            set => _destination = value;
        }

        /// <summary>
        /// Always false here, as no path is computed; Unity reports true while a path is still
        /// being worked out.
        /// </summary>
        public bool pathPending => false;

        public float remainingDistance => (destination - transform.position).magnitude;

        private void Update()
        {
            float step = speed * Time.deltaTime;
            transform.position = remainingDistance <= step
                ? destination
                : transform.position + (destination - transform.position) * (step / remainingDistance);
        }
    }
}
