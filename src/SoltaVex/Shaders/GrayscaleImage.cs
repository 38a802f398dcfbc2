/*
 * Gives this UI element its own copy of a grayscale material and writes the amount field into that
 * copy's "_GrayscaleAmount" property every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.Shaders
{
    [RequireComponent(typeof(CanvasRenderer))]
    public class GrayscaleImage : MonoBehaviour
    {
        [SerializeField]
        [HideInInspector]
        public Material grayscaleImageMaterial;

        [Range(0.0f, 1.0f)]
        public float amount;

        private MaterialPropertyBlock _block;
        private CanvasRenderer _renderer;

        // Use this for initialization
        void Start()
        {
            _renderer = GetComponent<CanvasRenderer>();
            // The copy lets each image change its amount without affecting other images that share
            // the material asset.
            grayscaleImageMaterial = Object.Instantiate(grayscaleImageMaterial);
            GetComponent<Image>().material = grayscaleImageMaterial;
            _renderer.SetMaterial(grayscaleImageMaterial, 0);
        }

        // Update is called once per frame
        void Update()
        {
            // Re-sent every frame, so any change to amount shows on the next frame.
            grayscaleImageMaterial.SetFloat("_GrayscaleAmount", amount);
        }
    }
}
