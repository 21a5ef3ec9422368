// Stand-in for the volumetric light beam renderer (VLB): a beam that holds what the script sets;
// nothing is rendered.
using UnityEngine;

namespace VLB
{
    public class VolumetricLightBeam : MonoBehaviour
    {
        public float intensityGlobal;
        public Color color;

        // The renderer rebuilds the beam's mesh and material here; there is nothing to rebuild.
        public void UpdateAfterManualPropertyChange() { }
    }
}
