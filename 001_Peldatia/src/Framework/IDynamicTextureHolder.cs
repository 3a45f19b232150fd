/*
 * A contract for UI components that load their image from an asset path; DynamicImage and
 * DynamicRawImage call back with 0.
 */
using System;

namespace Peldatia.Framework;

public interface IDynamicTextureHolder
{
    void LoadTexture(string assetPath, Action<int> callBack);
}
