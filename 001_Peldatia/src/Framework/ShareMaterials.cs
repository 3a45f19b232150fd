/*
 * Caches one Material per shader name. Later requests for the same name return the same instance,
 * so a change made to it shows everywhere it is used.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Peldatia.Framework
{
    public static class ShareMaterials
    {
        private static readonly Dictionary<string, Material> _shader2mat = new Dictionary<string, Material>();

        public static Material Get(string shaderName)
        {
            var mat = default(Material);
            if (_shader2mat.TryGetValue(shaderName, out mat))
            {
                return mat;
            }

            mat = new Material(Shader.Find(shaderName));
            _shader2mat.Add(shaderName, mat);
            return mat;
        }
    }
}
