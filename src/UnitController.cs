using UnityEngine;

/// <summary>
/// A soldier of the army; its sprite shows what it is doing.
/// </summary>
public class UnitController : MonoBehaviour
{
    [SerializeField]
    Sprite idle;
    [SerializeField]
    Sprite walk;
    [SerializeField]
    Sprite attack;
    [SerializeField]
    Sprite dead;

    SpriteRenderer spriteRenderer;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void Move(bool move)
    {
        spriteRenderer.sprite = move ? walk : idle;
    }

    public void Attack()
    {
        spriteRenderer.sprite = attack;
    }

    public void Die()
    {
        spriteRenderer.sprite = dead;
    }

    public void Reset()
    {
        spriteRenderer.sprite = idle;
    }
}
