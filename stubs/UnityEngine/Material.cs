// Stand-in for the Unity engine, which is not to be had here: materials and the UI's renderer and
// image, holding values only. There is no renderer and no shader.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private Dictionary<string, float> _floats = new Dictionary<string, float>();

        public Material(string name)
        {
            this.name = name;
        }

        public void SetFloat(string name, float value)
        {
            _floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return _floats.TryGetValue(name, out value) ? value : 0f;
        }

        protected override Object Copy()
        {
            Material copy = (Material)base.Copy();
            copy._floats = new Dictionary<string, float>(_floats);
            return copy;
        }
    }

    public sealed class MaterialPropertyBlock
    {
    }

    public sealed class CanvasRenderer : Component
    {
        private readonly Dictionary<int, Material> _materials = new Dictionary<int, Material>();

        public void SetMaterial(Material material, int index)
        {
            _materials[index] = material;
        }

        public Material GetMaterial(int index)
        {
            Material material;
            return _materials.TryGetValue(index, out material) ? material : null;
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// A material set on the image is handed to its renderer at the canvas rebuild that ends the frame.
    /// </summary>
    [RequireComponent(typeof(CanvasRenderer))]
    public class Image : MonoBehaviour
    {
        private Material _material;
        private bool _dirty;

        public Material material
        {
            get { return _material; }
            set { _material = value; _dirty = true; }
        }

        void LateUpdate()
        {
            if (_dirty)
            {
                _dirty = false;
                GetComponent<CanvasRenderer>().SetMaterial(_material, 0);
            }
        }
    }
}
