/*
 * A GridLayoutGroup whose ResetSize, run from Start, sets the cell width so the constrained
 * columns fill a 1280-unit reference width, keeping the cell height from m_subCellSize. OnEnable
 * clears the flag so a later ResetSize call computes again. GetSize returns scaled offsets for a
 * given row and column.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridLayoutGroupEx : GridLayoutGroup
{
    [SerializeField]
    private Vector2 m_subCellSize = Vector2.zero;

    [SerializeField]
    private bool m_selfAdaption = false;

    private float aspectRatio = 1.0f;

    protected override void Start()
    {
        ResetSize();
    }

    protected override void OnEnable()
    {
        m_selfAdaption = false;
        base.OnEnable();
    }

    public void ResetSize()
    {
        if (m_selfAdaption == false)
        {
            m_selfAdaption = true;
            Canvas canvas = GetComponentInParent<Canvas>();
            float width = (Screen.width > Screen.height) ? Screen.height : Screen.width;
            float height = Screen.height;
            // Example: on 1920 by 1080 the short side is 1080, the ratio about 1.185 and the width
            // 1280. With 4 columns, spacing 10 and padding 20 on each side, each cell is (1280 -
            // 30 - 40) / 4 = 302.5 wide.
            aspectRatio = 1280.0f / width;
            width *= aspectRatio;
            height *= aspectRatio;
            float AreaX = width - spacing.x * (constraintCount - 1) - padding.left - padding.right;
            cellSize = new Vector2(AreaX / constraintCount, m_subCellSize.y);
        }
    }

    public Constraint GetConstraint()
    {
        return constraint;
    }

    public int GetConstraintCount()
    {
        return constraintCount;
    }

    public Vector2 GetSize(int row, int col)
    {
        float width = (cellSize.x + spacing.x) * col + padding.left;
        float height = (cellSize.y + spacing.y) * row + padding.top;
        // Height is always scaled by aspectRatio, but width only in portrait, where the short side
        // is the width.
        height = height * aspectRatio;
        if (Screen.width < Screen.height)
            width = width * aspectRatio;

        return new Vector2(width, height);
    }
}
