/*
 * Animates a frame strip by writing tiling and a per-frame offset into _BaseMap_ST through a
 * property block every frame, edit mode included.
 */
using UnityEngine;

namespace Peldatia.Game
{
[ExecuteInEditMode]
public class ExpressionPoint : MonoBehaviour
{
    protected MeshRenderer _exRenderer;
    [Header("每帧的uv尺寸")]
    public Vector2 uvSize;
    
    [Header("当前帧数")]
    public int curFrame = 0;

    [Header("初始uv值，默认为0")]
    public float baseUV_x = 0f;
    [Header("初始uv值，默认为0")]
    public float baseUV_y = 0f;

    [Header("材质tiling值")]
    public Vector2 tiling;

    private MaterialPropertyBlock _property;

    private bool _initialized = false;
    private void Update()
    {
        if (!_initialized)
        {
            _exRenderer = GetComponent<MeshRenderer>();
            _property = new MaterialPropertyBlock();
            _initialized = true;
        }   
        
        // Overflow past 1 in x wraps into the next row: with uvSize (0.25, 0.25), frame 5 gives x
        // = 1.25, so the offset becomes (0.25, 0.25).
        float uvX = baseUV_x + curFrame * uvSize.x;
        int unitY = Mathf.FloorToInt(uvX);
        uvX = uvX - unitY;

        float uvY = baseUV_y + unitY * uvSize.y;
        _property.SetVector("_BaseMap_ST", new Vector4(tiling.x, tiling.y, uvX, uvY)); //offset也放在_BaseMap_ST中
        _exRenderer.SetPropertyBlock(_property);
    }

}
}
