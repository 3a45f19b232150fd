/*
 * Collects the parts of one slider-style widget by child path under a root GameObject: a fill
 * image, a current-value slider, a target slider and an icon. Its visibility follows the root's
 * own active flag.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Peldatia.Framework
{
    public class AttributeSlider
    {
        public GameObject root;
        public Image fillImg;
        public Slider fill;
        public Slider targetFill;
        public Image icon;
        public bool IsVisible
        {
            // activeSelf ignores parent objects, so this stays true even when an ancestor is
            // inactive.
            get { return root.activeSelf; }
        }
        public AttributeSlider(GameObject go,bool auto=true)
        {
            root = go;
            // Paths are relative to go; fillImg lies inside the hierarchy of the ImgRep slider.
            fillImg = go.FindByType<Image>("ImgRep/Fill Area/Fill");
            fill = go.FindByType<Slider>("ImgRep");
            targetFill = go.FindByType<Slider>("ImgTarget");
            icon = go.FindByType<Image>("Img");
            autoUpdate = auto;
        }
        /// <summary>
        /// Only stored here; the constructor sets it from auto, which defaults to true.
        /// </summary>
        public bool autoUpdate;
    }
}
