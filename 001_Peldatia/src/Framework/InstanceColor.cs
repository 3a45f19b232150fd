using UnityEngine;

namespace Peldatia.Framework;

/// <summary>
/// Runs in the editor too. The colour goes through a MaterialPropertyBlock, so the shared material
/// is left unchanged.
/// </summary>
[ExecuteAlways]
public sealed class InstanceColor : MonoBehaviour
{
    private MaterialPropertyBlock _block;

    private Renderer _self;
    
    // ReSharper disable RedundantInitializer
    // ReSharper disable once InconsistentNaming
    [HideInInspector, SerializeField] Color _color = default;


    public  Color Color
    {
        get => _color;
        set
        {
            _color = value;
            if (enabled)
                SetColor();
        }
    }
    
    MaterialPropertyBlock block => _block ??= new MaterialPropertyBlock();

    Renderer self => _self ? _self : _self = GetComponent<Renderer>();

    void Awake()
    {
        // When no colour is stored, the starting colour is read from the shared material's main colour.
        if (_color == default)
            _color = self.sharedMaterial.color;
    }

    void OnEnable()
    {
        SetColor();
    }

    void SetColor()
    {
        if (!self)
            return;

        // The same colour is written under four names, so shaders using any of them pick it up.
        block.SetColor("_MainColor", _color);
        block.SetColor("_Color", _color);
        block.SetColor("_BaseColor", _color);
        block.SetColor("_EmissionColor", _color);
        self.SetPropertyBlock(block);
    }
}
