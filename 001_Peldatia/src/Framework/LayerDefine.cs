/*
 * Looks up the layer index for each named layer once, in the static constructor, and exposes the
 * results through read-only properties. Callers such as the loaders and the scene code pass these
 * values as layer arguments or assign them to GameObject.layer. The values are layer indices from
 * 0 to 31, or -1, and are not bit masks; the mask for layer n is 1 << n. The lookups run only on
 * first access, so the fields never change after that.
 */
using UnityEngine;

namespace Peldatia.Framework
{
    public static class LayerDefine
    {
        /// <summary>
        /// Cached results of LayerMask.NameToLayer, filled once by the static constructor and
        /// read-only afterwards.
        /// </summary>
        private static readonly int _default;
        private static readonly int _transparentFX;
        private static readonly int _ignoreRaycast;
        private static readonly int _water;
        private static readonly int _ui;
        private static readonly int _exclusiveUI;
        private static readonly int _appearence;
        private static readonly int _attachment;
        private static readonly int _terrain;
        private static readonly int _refugeArea;
        private static readonly int _invisibleArea;
        private static readonly int _tree;
        private static readonly int _virtualTerrain;
        private static readonly int _obstacle;
        private static readonly int _trigger;
        private static readonly int _scene;
        private static readonly int _player;
        private static readonly int _monster;
        private static readonly int _modelShow;
        private static readonly int _mask;
        private static readonly int _commonScene;
        private static readonly int _effect;
        private static readonly int _lightLayer;
        private static readonly int _temp;
        /// <summary>
        /// Each property returns its cached index without a new lookup. A value of -1 means the
        /// name was not defined in the project's layer settings when the class was first used.
        /// </summary>
        public static int Default { get { return _default; } }
        public static int TransparentFX { get { return _transparentFX; } }
        public static int IgnoreRaycast { get { return _ignoreRaycast; } }
        public static int Water { get { return _water; } }
        public static int UI { get { return _ui; } }
        public static int ExclusiveUI { get { return _exclusiveUI; } }
        public static int Appearence { get { return _appearence; } }
        public static int Attachment { get { return _attachment; } }
        public static int Terrain { get { return _terrain; } }
        public static int RefugeArea { get { return _refugeArea; } }
        public static int InvisibleArea { get { return _invisibleArea; } }
        public static int Tree { get { return _tree; } }
        public static int VirtualTerrain { get { return _virtualTerrain; } }
        public static int Obstacle { get { return _obstacle; } }
        public static int Trigger { get { return _trigger; } }
        public static int Scene { get { return _scene; } }
        public static int Player { get { return _player; } }
        public static int Monster { get { return _monster; } }
        public static int ModelShow { get { return _modelShow; } }
        public static int Mask { get { return _mask; } }
        public static int CommonScene { get { return _commonScene; } }
        public static int Effect { get { return _effect; } }
        public static int LightLayer { get { return _lightLayer; } }
        public static int Temp { get { return _temp; } }

        /// <summary>
        /// Unity's built-in layers Default, TransparentFX, Ignore Raycast, Water and UI resolve to
        /// their fixed indices 0, 1, 2, 4 and 5. Every other name must exist in the project's layer
        /// settings, or LayerMask.NameToLayer returns -1 for it.
        /// </summary>
        static LayerDefine()
        {
            _default = LayerMask.NameToLayer("Default");
            _transparentFX = LayerMask.NameToLayer("TransparentFX");
            // This built-in layer name contains a space. NameToLayer matches names exactly, so
            // spellings such as Appearence below must equal the project's layer names character
            // for character.
            _ignoreRaycast = LayerMask.NameToLayer("Ignore Raycast");
            _water = LayerMask.NameToLayer("Water");
            _ui = LayerMask.NameToLayer("UI");
            _exclusiveUI = LayerMask.NameToLayer("ExclusiveUI");
            _appearence = LayerMask.NameToLayer("Appearence");
            _attachment = LayerMask.NameToLayer("Attachment");
            _terrain = LayerMask.NameToLayer("Terrain");
            _refugeArea = LayerMask.NameToLayer("RefugeArea");
            _invisibleArea = LayerMask.NameToLayer("InvisibleArea");
            _tree = LayerMask.NameToLayer("Tree");
            _virtualTerrain = LayerMask.NameToLayer("VirtualTerrain");
            _obstacle = LayerMask.NameToLayer("Obstacle");
            _trigger = LayerMask.NameToLayer("Trigger");
            _scene = LayerMask.NameToLayer("Scene");
            _player = LayerMask.NameToLayer("Player");
            _monster = LayerMask.NameToLayer("Monster");
            _modelShow = LayerMask.NameToLayer("ModelShow");
            _mask = LayerMask.NameToLayer("Mask");
            _commonScene = LayerMask.NameToLayer("CommonScene");
            _effect = LayerMask.NameToLayer("Effect");
            _lightLayer = LayerMask.NameToLayer("LightLayer");
            _temp = LayerMask.NameToLayer("Temp");
        }
    }
}
